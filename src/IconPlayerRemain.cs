using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 플레이어의 남은 생명 아이콘 표시
/// </summary>
public class IconPlayerRemain : MonoBehaviour 
{
	/// <summary>
	/// Draws one tiled icon per remaining extra life; the current life is not shown.
	/// </summary>
	private RawImage iconImage;

	/// <summary>
	/// 참조 획득
	/// </summary>
	public void Awake()
	{
		iconImage = transform.GetComponent<RawImage>();
	}

	/// <summary>
	/// 활성화될 때 갱신
	/// </summary>
	public void OnEnable()
	{
		Refresh();
	}

	/// <summary>
	/// 플레이어의 남은 생명을 갱신
	/// </summary>
	public void Refresh()
	{
		// With live = 4 the width is 3 icon widths; the clamp stops negative sizes when live is 0
		// or lower.
		iconImage.rectTransform.sizeDelta = new Vector2(iconImage.texture.width * Mathf.Clamp(DataManager.instance.live - 1f, 0f, 99f)
			, iconImage.texture.height);
		// A uvRect width of live - 1 tiles the texture that many times, which needs a repeat wrap
		// mode.
		iconImage.uvRect = new UnityEngine.Rect( iconImage.uvRect.x, iconImage.uvRect.y, DataManager.instance.live - 1f, 1f );
	}

	/// <summary>
	/// 비활성화될 때 티는 걸 방지
	/// </summary>
	public void OnDisable()
	{
		// Turns the image back on in case something else hid it, so it is visible when re-enabled.
		iconImage.enabled = true;
	}
}
