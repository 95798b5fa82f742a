using UnityEngine;

public class DestroyByBoundary : MonoBehaviour 
{
	/// <summary>
	/// 총알이 화면 밖으로 나갔을 때 비활성화
	/// </summary>
	void OnTriggerExit2D(Collider2D other)
	{
		// Contains matches any tag with EnemyBullet in it, so tag variants are pooled as well.
		if(other.tag.Contains("EnemyBullet"))
		{
			// Parenting back under the pool and resetting sortingOrder here mirrors the off-screen
			// cleanup in Bullet.Update.
			other.transform.SetParent(DataManager.instance.poolManager, false);

			other.GetComponent<SpriteRenderer>().sortingOrder = 0;
			other.gameObject.SetActive(false);
		}
	}
}
