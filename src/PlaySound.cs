/*
 * PlayMaker action that plays one sound ID through SoundManager and finishes at once. A pitch of 0
 * is written back to the variable as 1 before playing.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("SonnaBanana")]
public class PlaySound : FsmStateAction
{
    public FsmString soundID;
    public FsmBool isBGM;
    public FsmBool resetBGM;
    [HasFloatSlider(-3f, 3f)]
    public FsmFloat pitch;

    public override void OnEnter()
    {
        if (pitch.Value.Equals(0)) {
            pitch.Value = 1;
        }
        SoundManager.instance.Play(soundID.Value, isBGM.Value, resetBGM.Value, pitch.Value);
        Finish();
    }

    public override void Reset()
    {
        pitch = 1f;
    }
}
