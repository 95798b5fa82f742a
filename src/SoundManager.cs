/*
 * Plays sound effects and background music as child objects of one manager. Prefabs load from
 * Resources on first use, and the named child is reused afterwards. Children on layer 20 are
 * treated as music and those on layers 21 and 22 as effects; starting a layer-22 sound stops the
 * other layer-22 sounds. Each effect play starts a coroutine that deactivates the object when its
 * clip ends, unless the object was played again meanwhile, which playCounts tracks. Music has one
 * current source, paused whenever another track is requested.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    public AudioSource currentBGM;
    public string BGM_PATH = "Sounds/BGM/";
    public string SOUND_PATH = "Sounds/Effect/";
    // 사운드별 재생 횟수: 마지막 재생의 코루틴만 사운드를 끈다
    private Dictionary<Transform, int> playCounts = new Dictionary<Transform, int>();

    public static SoundManager instance
    {
        get
        {
            if (!_instance)
            {
                // Reuses a manager already in the scene, or else creates an empty one.
                _instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
                if (!_instance)
                {
                    GameObject container = new GameObject("SoundManager");
                    _instance = container.AddComponent<SoundManager>();
                }
            }
            return _instance;
        }
    }

    // BGM, SE 여부에 따라 Sound를 재생
    public void Play(string soundID, bool isBGM = false, bool resetBGM = false, float pitch = 1.0f)
    {
        if (!isBGM)
        {
            // Effects are skipped when disabled in settings; the music setting is checked in
            // PlayBGM.
            if (DataManager.instance.playerInfo.enableSE == false)
                return;

            this.StartCoroutine(PlaySound(soundID, pitch));
        }
        else
        {
            PlayBGM(soundID, resetBGM, pitch);
        }
    }

    // Sound 재생
    IEnumerator PlaySound(string soundID, float pitch)
    {
        // Includes inactive children, so an effect deactivated after an earlier play is found and
        // reactivated.
        Transform[] allChildren = GetComponentsInChildren<Transform>(true);
        Transform soundTransform = null;

        for (int i = 0; i < allChildren.Length; i++)
        {
            if (allChildren[i].name.Equals(soundID))
            {
                int childLayer = allChildren[i].gameObject.layer;
                if (childLayer.Equals(21) || childLayer.Equals(22))
                {
                    soundTransform = allChildren[i];
                    break;
                }
            }
        }

        if (soundTransform != null)
        {
            if (!soundTransform.gameObject.activeInHierarchy)
            {
                soundTransform.gameObject.SetActive(true);
            }
        }
        else
        {
            // The instance is renamed to soundID, dropping Unity's "(Clone)" suffix, so the search
            // above finds it next time if its prefab is on layer 21 or 22.
            soundTransform = (Instantiate(Resources.Load(SOUND_PATH + soundID)) as GameObject).transform;
            soundTransform.SetParent(this.transform);
            soundTransform.name = soundID;
        }

        int layer = soundTransform.gameObject.layer;
        if (layer.Equals(22)) //only one 캐릭터 사운드
        {
            // allChildren was taken before any instantiation, so a sound created in this call is
            // not stopped.
            for (int i = 0; i < allChildren.Length; i++)
            {
                if (allChildren[i].gameObject.layer.Equals(22))
                {
                    allChildren[i].GetComponent<AudioSource>().Stop();
                }
            }
        }


        AudioSource targetAudioSource = soundTransform.GetComponent<AudioSource>();
        targetAudioSource.pitch = pitch;
        targetAudioSource.Stop();
        targetAudioSource.Play();
        int playCount;
        playCounts.TryGetValue(soundTransform, out playCount);
        // Example: two quick plays of one sound set its count to 1, then 2; when the first
        // coroutine wakes, the count is 2, not 1, so only the second coroutine deactivates the
        // object.
        playCounts[soundTransform] = ++playCount;

        // Clip length in seconds divided by pitch: 44100 samples at 22050 Hz with pitch 2 gives a
        // 1 second wait.
        yield return new WaitForSeconds((float)targetAudioSource.clip.samples / (float)targetAudioSource.clip.frequency / pitch);
        if (playCounts[soundTransform] == playCount)
            soundTransform.gameObject.SetActive(false);
    }

    // BGM 재생
    private void PlayBGM(string soundID, bool resetBGM, float pitch)
    {
        // Only active children are searched here.
        Transform[] bgmTransforms = this.GetComponentsInChildren<Transform>();
        Transform bgmTransform = null;

        for (int i = 0; i < bgmTransforms.Length; i++)
        {
            if (bgmTransforms[i].name == soundID)
            {
                if (bgmTransforms[i].gameObject.layer.Equals(20))
                {
                    bgmTransform = bgmTransforms[i];
                    break;
                }
            }
        }

        // The previous music is paused before the empty-ID check, so an empty soundID just
        // silences it.
        if (this.currentBGM != null)
        {
            currentBGM.Pause();
        }

        if (soundID == string.Empty)
        {
            return;
        }

        if (bgmTransform != null)
        {

            currentBGM = bgmTransform.GetComponent<AudioSource>();
            currentBGM.pitch = pitch;

            // With music disabled, the chosen track still becomes currentBGM but stays paused.
            if (DataManager.instance.playerInfo.enableBGM == false)
                return;
            // Without resetBGM, a found track continues where it was paused; with it, the track
            // restarts.
            if (resetBGM == false)
                currentBGM.UnPause();
            else
            {
                currentBGM.Stop();
                currentBGM.Play();
            }
        }
        else
        {
            bgmTransform = (Instantiate(Resources.Load(BGM_PATH + soundID)) as GameObject).transform;
            bgmTransform.SetParent(this.transform);
            bgmTransform.name = soundID;
            currentBGM = bgmTransform.GetComponent<AudioSource>();
            if (DataManager.instance.playerInfo.enableBGM == false)
                return;
            currentBGM.Play();
            currentBGM.loop = true;
        }
    }

    public void StopSE()
    {
        AudioSource[] audioSources = this.GetComponentsInChildren<AudioSource>();

        for (int i = 0; i < audioSources.Length; i++)
        {
            // Music is left alone; layer-21 effects are also deactivated, while other effects are
            // only stopped.
            if (audioSources[i].gameObject.layer.Equals(20))
                continue;
            audioSources[i].Stop();
            if (audioSources[i].gameObject.layer.Equals(21))
            {
                audioSources[i].gameObject.SetActive(false);
            }
        }
    }

    public void StopBGM()
    {
        currentBGM.Stop();
    }

    public void ResumeBGM()
    {
        currentBGM.Play();
    }

    public void PauseBGM()
    {
        currentBGM.Pause();
    }
}
