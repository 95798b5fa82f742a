using UnityEngine;

/// <summary>
/// The sound ID goes to SoundManager unchanged, so the effect-sound setting still applies.
/// </summary>
public class SoundHelper : MonoBehaviour
{
    public string soundID;

    //외부에서 해당 오브젝트에 설정된 사운드를 재생할수 있도록 하는함수
    public void Play()
    {
        SoundManager.instance.Play(soundID);
    }

}
