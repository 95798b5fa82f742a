using UnityEngine;

/// <summary>
/// Parameters for one firing pattern, read when bullets are spawned.
/// </summary>
public class Shot 
{
	/// <summary>
	/// 발사하는 총알의 종류
	/// </summary>
	public SHOT_TYPE shotType;
	/// <summary>
	/// 발사 방식
	/// </summary>
	public SHOT_FIRE shotFire;
	/// <summary>
	/// 발사할 총알
	/// </summary>
	public string shotBullet;
	/// <summary>
	/// 발사할 적
	/// </summary>
	public string shotEnemy;
	/// <summary>
	/// 적의 각도
	/// </summary>
	public float shotAngle;
	/// <summary>
	/// 발사체가 돌기 시작할 각도(회전 이동)
	/// </summary>
	public float shotAngleRate;
	/// <summary>
	/// 발사체가 돌기 시작할 각도(커브 이동)
	/// </summary>	
	public float shotAngleRate1;
	/// <summary>
	/// 동시에 발사할 발사체의 각도 범위
	/// </summary>
	public float angleRange;
	/// <summary>
	/// 발사체의 속도
	/// </summary>
	public float shotSpeed;
	/// <summary>
	/// 발사할 횟수
	/// </summary>
	public int shotCount;
	/// <summary>
	/// Copied to the bullet's per-frame rates, which are applied every frame, not per second.
	/// </summary>
	public float interval;
	public float bulletAngleRate;
	public float bulletSpeedRate;
	/// <summary>
	/// 파형 이동
	/// </summary>
	public float waveAngleRate;
	/// <summary>
	/// 주기
	/// </summary>
	public int cycle;
	/// <summary>
	/// 총알 간 속도차
	/// </summary>
	public float groupSpeed;
	/// <summary>
	/// 한 번에 발사되는 총알 개수
	/// </summary>
	public int groupCount;
	/// <summary>
	/// 동시에 발사되는 각도 범위
	/// </summary>
	public float groupAngle;
	/// <summary>
	/// 발사 간격
	/// </summary>
	public float groupInterval;
	/// <summary>
	/// 타겟팅 여부
	/// </summary>
	public bool isTarget;
}
