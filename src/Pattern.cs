using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The three lists are read in step, so the same index across them describes one phase of the
/// pattern.
/// </summary>
public class Pattern 
{
	/// <summary>
	/// 총알 발사 패턴
	/// </summary>
	public List<string> patternShot;
	/// <summary>
	/// 이동 패턴
	/// </summary>
	public List<string> patternMove;
	/// <summary>
	/// 패턴의 지속시간
	/// </summary>
	public List<float> patternTime;
}
