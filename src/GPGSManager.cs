/*
 * Lazy singleton accessor. The first read finds an existing GPGSManager in the scene, or else
 * creates one on a new object parented under DataManager's transform.
 */
using UnityEngine;

public class GPGSManager : MonoBehaviour 
{
	private static GPGSManager _instance;
	public static GPGSManager instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType<GPGSManager>();
				if(!_instance)
				{
					GameObject go = new GameObject("GPGSManager");
					go.transform.SetParent(DataManager.instance.transform);

					_instance = go.AddComponent<GPGSManager>();
				}
				
			}

			return _instance;
		}
	}
}
