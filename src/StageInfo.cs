using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stage definition: its boss, pattern phases, music, background and the stage that follows.
/// </summary>
public class StageInfo 
{	
	public string stageBoss;
	public string stageBossID;

	/// <summary>
	/// 현재 스테이지의 패턴 정보
	/// </summary>
	public List<Pattern> pattern;
	/// <summary>
	/// 스테이지 전용 배경음악
	/// </summary>
	public string stageBGM;
	/// <summary>
	/// 배경화면
	/// </summary>
	public string stageBack;
	/// <summary>
	/// 스테이지 클리어시 다음 스테이지
	/// </summary>
	public string stageNext;
	/// <summary>
	/// 스테이지 클리어 이미지
	/// </summary>
	public string clearImage;
}
