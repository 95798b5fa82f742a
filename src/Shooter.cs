/*
 * Component holding only a private pointID string, with no behaviour.
 */
using UnityEngine;

public class Shooter : MonoBehaviour 
{
	private string pointID;
}
