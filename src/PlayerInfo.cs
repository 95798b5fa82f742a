using UnityEngine;

/// <summary>
/// 플레이어의 정보를 저장합니다.
/// </summary>
[System.Serializable]
public class PlayerInfo 
{
	/// <summary>
	/// 사용자 ID
	/// </summary>
	public string userID;
	/// <summary>
	/// 사용자 닉네임
	/// </summary>
	public string userName;
	/// <summary>
	/// 플레이어의 코인
	/// </summary>
	public int userGold;
	/// <summary>
	/// 현재 장착중인 봄
	/// </summary>
	public string userBomb;
	/// <summary>
	/// 현재 장착중인 파이널 액션
	/// </summary>
	public string userFA;

	/// <summary>
	/// 배경음 활성화 여부
	/// </summary>
	public bool enableBGM = true;
	/// <summary>
	/// 사운드 이펙트 활성화 여부
	/// </summary>
	public bool enableSE = true;
	/// <summary>
	/// 타겟 프레임 레이트
	/// </summary>
	public int targetFramerate = 100;
	/// <summary>
	/// 컨트롤러 감도
	/// </summary>
	public float controlSensitivity = 1f;
	/// <summary>
	/// 메인메뉴 선호 위치
	/// </summary>
	public int panelPosition = 0;
	/// <summary>
	/// 우주선 위치
	/// </summary>
	public int buttonPosition = 0;
	/// <summary>
	/// 총 플레이 시간
	/// </summary>
	public float totalPlaytime = 0f;
}
