using UnityEngine;

/// <summary>
/// Purchasable final action. Its faName and faDesc are keys looked up in the name and description
/// tables.
/// </summary>
[System.Serializable]
public class FinalAction 
{
	/// <summary>
	/// 번역 키
	/// </summary>
	public string faName;
	/// <summary>
	/// 번역 키
	/// </summary>
	public string faDesc;
	/// <summary>
	/// 파이널 액션 종류
	/// </summary>
	public FA_TYPE faType;
	/// <summary>
	/// 파이널 액션 재청전시간
	/// </summary>
	public float coolTime;
	/// <summary>
	/// 파이널 액션 판매 시작 스테이지
	/// </summary>
	public int stageUnlock;
	/// <summary>
	/// 파이널 액션 착용 가능 여부
	/// </summary>
	public bool isUnlock;
	/// <summary>
	/// 파이널 액션 TP 무시 여부
	/// </summary>
	public bool isGod;
	/// <summary>
	/// 파이널 액션 구매 가격
	/// </summary>
	public int priceGold;
	/// <summary>
	/// 파이널 액션 구매가격(캐시버젼)
	/// </summary>
	public int priceCash;
	/// <summary>
	/// 파이널 액션 아이콘 스프라이트
	/// </summary>
	public Sprite faImage;
	/// <summary>
	/// 파이널 액션 프리팹
	/// </summary>
	public GameObject faPrefab;
	/// <summary>
	/// 파이널 액션 활성화시 피격 후 프리팹
	/// </summary>
	public GameObject faDamagedPrefab;
}
