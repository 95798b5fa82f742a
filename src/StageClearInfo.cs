using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 스테이지의 진행정보를 저장합니다.
/// </summary>
[System.Serializable]
public class StageClearInfo 
{
	/// <summary>
	/// 사용한 드레스 정보
	/// </summary>
	public string dressID;
	/// <summary>
	/// 클리어 횟수
	/// </summary>
	public int clearCount;
	/// <summary>
	/// 클리어시 얻은 코인
	/// </summary>
	public int clearGold;
	/// <summary>
	/// 클리어에 성공한 파이널 액션
	/// </summary>
	public Dictionary<string, int> clearedFA = new Dictionary<string, int>();
	/// <summary>
	/// 클리어에 성공한 봄
	/// </summary>
	public Dictionary<string, int> clearedBomb = new Dictionary<string, int>();
	/// <summary>
	/// 최단 클리어 시간
	/// </summary>
	public float bestClearTime = float.PositiveInfinity;
}
