/*
 * Plays background tracks from the musics list on two AudioSources, so that a new track can start
 * on one source while the old one fades on the other. Play checks which source is playing. If that
 * source already holds the requested clip, nothing changes. Otherwise the playing source fades out
 * in its own coroutine, and the track starts on the idle source at the music volume read from
 * OptionsPage. Every fade reads that volume again when it starts, instead of using the source's
 * current volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayer : MonoBehaviour {
    public AudioSource source1;
    public AudioSource source2;
    public List<AudioClip> musics;
    public float fadeInDuration;
    public float fadeOutDuration;

    void Awake() {
        
    }

    public IEnumerator Play(int index) {
        if (source1.isPlaying) {
            // IndexOf returns -1 for a clip not in musics, so any such clip is always replaced.
            if (musics.IndexOf(source1.clip) == index) {
                yield break;
            }
            // The fade runs as a separate coroutine, so the new track starts at once and at full
            // music volume rather than waiting for the old one to fall silent.
            StartCoroutine(FadeOut(source1));
            source2.clip = musics[index];
            source2.volume = FindObjectOfType<OptionsPage>(true).GetMusicVolume();
            source2.Play();
        }
        else if (source2.isPlaying) {
            if (musics.IndexOf(source2.clip) == index) {
                yield break;
            }
            StartCoroutine(FadeOut(source2));
            source1.clip = musics[index];
            source1.volume = FindObjectOfType<OptionsPage>(true).GetMusicVolume();
            source1.Play();
        }
        else {
            // With neither source playing there is nothing to fade, so the track simply starts on
            // source1. An index outside musics throws here.
            source1.clip = musics[index];
            source1.volume = FindObjectOfType<OptionsPage>(true).GetMusicVolume();
            source1.Play();
        }
        yield return null;
    }

    /// <summary>
    /// Sets both sources, since either may hold the current track; a track that is fading out
    /// keeps its own ramp, as FadeOut sets its volume again each frame.
    /// </summary>
    public void SetVolume(float volume) {
        source1.volume = volume;
        source2.volume = volume;
    }

    IEnumerator FadeOut(AudioSource source) {
        float time = 0;
        float volume = FindObjectOfType<OptionsPage>(true).GetMusicVolume();
        while(true) {
            time += Time.deltaTime;
            // Mathf.Lerp clamps t to [0,1], so once time reaches fadeOutDuration the volume is
            // exactly 0 and the source is stopped. For example, a 2 s fade at 60 fps ends after
            // about 120 frames, and a duration of 0 gives t = infinity, so the source stops on the
            // first frame.
            source.volume = Mathf.Lerp(volume, 0, time / fadeOutDuration);
            if (source.volume == 0) {
                source.Stop();
                break;
            }
            yield return null;
		}
    }

    IEnumerator FadeIn(AudioSource source) {
        source.Play();
        float time = 0;
        float volume = FindObjectOfType<OptionsPage>(true).GetMusicVolume();
        while(true) {
            time += Time.deltaTime;
            source.volume = Mathf.Lerp(0, volume, time / fadeInDuration);
            // This exact comparison succeeds because the clamped Lerp at t = 1 returns volume
            // itself, ending the loop once fadeInDuration has passed.
            if (source.volume == volume) {
                break;
            }
            yield return null;
		}
    }
}
