/*
 * PlayMaker action that picks one sound ID using the paired weights and plays it through
 * SoundManager with the BGM flags and pitch, then finishes. A pitch of 0 is written back to the
 * variable as 1 first.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("SonnaBanana")]
public class PlayRandomSound : FsmStateAction
{
    [CompoundArray("RandomSoundID", "ID", "Weight")]
    public FsmString[] soundIDs;
    [HasFloatSlider(0f, 1f)]
    public FsmFloat[] weights;
    public FsmBool isBGM;
    public FsmBool resetBGM;
    [HasFloatSlider(-3f, 3f)]
    public FsmFloat pitch;

    public override void OnEnter()
    {
        if (pitch.Value.Equals(0)) {
            pitch.Value = 1;
        }
        int currentIndex = ActionHelpers.GetRandomWeightedIndex(weights);
        SoundManager.instance.Play(soundIDs[currentIndex].Value, isBGM.Value, resetBGM.Value, pitch.Value);
        Finish();
    }

    public override void Reset()
    {
        pitch = 1f;
    }
}
