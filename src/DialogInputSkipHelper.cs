using UnityEngine;
using Fungus;

/// <summary>
/// Lets a UI button keep advancing Fungus dialog every frame after Skip is called.
/// </summary>
public class DialogInputSkipHelper : MonoBehaviour 
{
	public DialogInput dialogInput;
	private bool isSkip = false;

	/// <summary>
	/// 다음 줄을 진행
	/// </summary>
	public void Skip()
	{
		isSkip = true;
	}

	void Update() 
	{
		if (isSkip)
		{
			// Keeps setting the next-line flag every frame until the object is disabled, so skip
			// lasts through all following lines.
			dialogInput.SetNextLineFlag();
		}
	}

	/// <summary>
	/// 비활성화되면 강제진행을 취소
	/// </summary>
	void OnDisable()
	{
		// Resets skip mode so the next dialog does not start out skipping.
		isSkip = false;
	}
}
