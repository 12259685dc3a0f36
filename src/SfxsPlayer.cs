/*
 * Plays sound effects through one shared AudioSource, picking the clip and its settings by
 * AudioClipId, and keeps a second source for an intro loop. Because the effects share one source,
 * a new request cuts off the playing clip unless that clip is the same one or has a higher
 * priority. Volumes are scaled by the options page's sfx volume when playback starts. The two Fade
 * coroutines ramp the volume of either source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SfxsPlayer : MonoBehaviour {

    /// <summary>
    /// The values from MOUSE_ENTER_BUTTON onward are used directly as indices into clips and datas,
    /// so both arrays must follow this order; NONE (-1) is no valid index.
    /// </summary>
    public enum AudioClipId
    {
        NONE = -1,
        MOUSE_ENTER_BUTTON,
        MOUSE_CLICK,
        PAGE_SWITCH,
        POPUP_OPEN,
        FADING,
        ICON_PICK_UP,
        MISTAKE,
        ICON_RELEASE,
        MOUSE_ENTER,
        AXE,
        BRAZIER,
        COPPER_JUG,
        PLIERS,
        KNIFE,
        EYE_ICON,
        MIRROR,
        EVOCATION,
        ACID,
        ARROW,
        KEY,
        LIQUID_POUR,
        LOCK,
        MORTAR,
        OINTMENT,
        POTION,
        POPUP_CLOSE,
        INTRO_RISE
    }

    public AudioClip[] clips;
    public SfxData[] datas;
    public AudioSource source;
    public AudioSource introSource;
    public float introLoopVolume;

    private void Awake()
    {
        
    }

    public void Play(AudioClipId id)
    {
        if (IsPlaying())
        {
            // Equal priority lets the new clip interrupt. A playing clip of priority 2 blocks one
            // of priority 1 but not another of priority 2.
            if ((int)id == GetClipIndex(source.clip) || datas[(int)id].priority < datas[GetClipIndex(source.clip)].priority)
            {
                Debug.Log(id.ToString() + " NOT PLAYED FOR LOWER PRIORITY (" + GetClipIndex(source.clip).ToString() + ")");
                return;
            }
        }
        // The volume is read from the options at play time, so a later volume change affects only
        // later plays.
        source.volume = datas[(int)id].volume * FindObjectOfType<OptionsPage>(true).GetSfxVolume();
        source.pitch = datas[(int)id].pitch;
        source.clip = clips[(int)id];
        source.Play();
    }

    public void PlayIntroLoop()
    {
        introSource.volume = introLoopVolume * FindObjectOfType<OptionsPage>(true).GetSfxVolume();
        introSource.Play();
    }

    int GetClipIndex(AudioClip clip)
    {
        for (int i=0; i<clips.Length; i++)
        {
            if (clips[i] == clip)
            {
                return i;
            }
        }
        return -1;
    }

    public bool IsPlaying()
    {
        return source.isPlaying;
    }

    public void Stop()
    {
        source.Stop();
    }

    public void StopIntro()
    {
        introSource.Stop();
    }

    public void SetLoop(bool loop)
    {
        source.loop = loop;
    }

    /// <summary>
    /// Time advances before the first lerp, so startVolume holds only until the first frame; the
    /// volume reaches endVolume once time passes duration.
    /// </summary>
    public IEnumerator Fade(float startVolume, float endVolume, float duration)
    {
        float time = 0.0f;
        source.volume = startVolume;
        while (true)
        {
            time += Time.deltaTime;
            source.volume = Mathf.Lerp(startVolume, endVolume, time / duration);
            if (time >= duration)
            {
                break;
            }
            yield return null;
        }
    }

    public IEnumerator FadeIntroLoop(float startVolume, float endVolume, float duration)
    {
        float time = 0.0f;
        introSource.volume = startVolume;
        while (true)
        {
            time += Time.deltaTime;
            introSource.volume = Mathf.Lerp(startVolume, endVolume, time / duration);
            if (time >= duration)
            {
                break;
            }
            yield return null;
        }
    }
}
