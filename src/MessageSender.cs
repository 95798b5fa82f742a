using UnityEngine;

/// <summary>
/// 메시지를 보낼 때 사용해보자고 만듬
/// </summary>
public class MessageSender : MonoBehaviour 
{
	/// <summary>
	/// 이벤트 전송
	/// </summary>
	public void SendEvent()
	{
		// Sends the done event to the shooting scene's FSM.
		PlayMakerFSM monsterFSM = DataManager.instance.shootingScene.GetComponent<PlayMakerFSM>();

		monsterFSM.Fsm.Event("done");
	}
}
