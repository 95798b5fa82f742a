/*
 * Moves one pooled enemy bullet or coin each frame and tests it against the player. OnEnable
 * caches the player's transform and FSM from DataManager and seeds x and y from the current
 * position. Update then advances position, angle and speed using rates given per 60 fps frame and
 * scaled by Time.timeScale, and writes the result to the transform. Coins home on the player and,
 * on contact, add coins and go back to the pool. Other bullets send DEAD to the player FSM on a
 * hit and go back to the pool once they leave the screen bounds.
 */
using UnityEngine;

/// <summary>
/// 총알의 이동과 피격 판정
/// </summary>
public class Bullet : MonoBehaviour 
{
	public BULLET_PROPERTY bulletProperty;
	public Sprite bulletImage;
	public string bulletID;
	public float bulletSpeed;
	public float bulletAngle;
	public float bulletAngleRate;
	public float bulletSpeedRate;
	public float bulletSizeX;
	public float bulletSizeY;
	public float x;
	public float y;

	private float rad;
	private Vector3 direction;
	private Vector3 targetPosition;
	private SpriteRenderer spriteRenderer;
	private Transform playerTransform;
	private PlayMakerFSM playerFSM;
	private const float PI = 3.1415927f;
	private float frameSync;
	private float distanceX;
	private float distanceY;
	private float hit;

	/// <summary>
	/// 참조 획득 및 위치 초기화
	/// </summary>
	void OnEnable()
	{
		if(DataManager.instance.playerObject != null)
		{
			playerTransform = DataManager.instance.playerObject.transform;
			playerFSM = playerTransform.GetComponent<PlayMakerFSM>();
		}

		spriteRenderer = GetComponent<SpriteRenderer>();
		x = transform.position.x;
		y = transform.position.y;
	}

	void Update()
	{
		// bulletAngle is in turns, not radians: 0.25 becomes 0.25 × 2π ≈ 1.571 rad, which points
		// straight up.
		rad = bulletAngle * PI * 2f;
		// Converts real frame time into 60 fps frames: at 30 fps unscaledDeltaTime ≈ 0.0333, so
		// frameSync ≈ 2 and each step counts double. Time scale is applied separately below.
		frameSync = 60f * Time.unscaledDeltaTime;

		x += bulletSpeed * Mathf.Cos(rad) * Time.timeScale * frameSync;
		y += bulletSpeed * Mathf.Sin(rad) * Time.timeScale * frameSync;

		// The angle and speed rates are per 60 fps frame too, so curves keep their shape at any
		// frame rate.
		bulletAngle += bulletAngleRate * Time.timeScale * frameSync;
		bulletSpeed += bulletSpeedRate * Time.timeScale * frameSync;

		transform.position = new Vector2(x, y);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, rad * Mathf.Rad2Deg);

		// 코인은 플레이어에게 끌려가며 닿으면 획득
		if(bulletProperty == BULLET_PROPERTY.COIN)
		{
			// Re-aims at the player every frame at a fixed speed, which overrides any angle or
			// speed rate.
			bulletAngle = GetMyShipAngle(x, y);
			bulletSpeed = 0.05f;

			// Coins use a larger radius factor (1.5) than bullets (0.3), so they are collected
			// from farther away.
			if(IsHit(1.5f))
			{
				DataManager.instance.currentCoinInStage += DataManager.instance.currentCoinPerChip;
				DataManager.instance.currentCoinText.text = DataManager.instance.currentCoinInStage.ToString();
				SoundManager.instance.Play("coin", false, false, 1f);

				// Before pooling, the sprite and property are restored from the bullet table entry
				// for bulletID, so the object can come back as a plain bullet.
				transform.SetParent(DataManager.instance.poolManager, false);
				gameObject.layer = 10;
				spriteRenderer.sprite = DataManager.instance.bullet[bulletID].bulletImage;
				bulletProperty = DataManager.instance.bullet[bulletID].bulletProperty;
				spriteRenderer.sortingOrder = 0;
				gameObject.SetActive(false);
			}
			return;
		}

		// A hit kills only when the player is not invincible and this bullet's property is not the
		// one currently ignored.
		if(IsHit(0.3f) && !DataManager.instance.isPlayerInvincible && DataManager.instance.ignoreBulletProperty != bulletProperty)
		{
			playerFSM.Fsm.Event("DEAD");
		}

		// 화면 밖으로 나가면 비활성화
		if(transform.position.x > 2f || transform.position.x < -2f
			|| transform.position.y < -2f || transform.position.y > 3f)
		{
			transform.SetParent(DataManager.instance.poolManager, false);
			spriteRenderer.sortingOrder = 0;
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 플레이어를 향하는 각도
	/// </summary>
	public float GetMyShipAngle(float x, float y)
	{
		// 플레이어가 없으면 방향을 유지
		if(playerTransform == null)
			return bulletAngle;
		// Atan2 returns radians; dividing by 2π gives turns to match bulletAngle. For example, a
		// player directly to the right gives 0.
		return Mathf.Atan2(playerTransform.position.y - y, playerTransform.position.x - x) / PI / 2f;
	}

	/// <summary>
	/// 플레이어와 충돌했는지 판정
	/// </summary>
	public bool IsHit(float threshold = 0.3f)
	{
		// 플레이어가 없으면 맞지 않음
		if(playerTransform == null)
			return false;
		distanceX = playerTransform.position.x - transform.position.x;
		distanceY = playerTransform.position.y - transform.position.y;

		// The radius is the base death distance plus threshold times the smaller of the X and Y
		// scales.
		hit = DataManager.instance.distanceOfPlayerDeath + ((transform.localScale.x > transform.localScale.y)
			? transform.localScale.y * threshold : transform.localScale.x * threshold);

		// Squared distance is compared with half the squared radius, so the effective radius is
		// hit/√2; for example, hit 0.4 gives about 0.283.
		return distanceX * distanceX + distanceY * distanceY < hit * hit * 0.5f;
	}
}
