/*
 * Plays one-shot sound effects and fading ambience loops looked up from inspector arrays. Awake
 * builds one shared AudioSource for all effects and one per ambience entry, then records the first
 * instance in SM. Effects are found by name through GetIndex. Ambience is addressed by array
 * index: PlayAmbience fades it in, and FadeOut fades it out while keeping the fadeOuts dictionary
 * on the one coroutine allowed to stop each source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SFXMaster : MonoBehaviour
{
    public static SFXMaster SM;
    public AudioSource source;

    public AudioMixerGroup mixer;
    public AudioMixerGroup ambienceMixer;
    public SFX[] sfxs;
    
    [System.Serializable]
    public class SFX
    {
        public string name;
        public AudioClip clip;
        [Range(0, 1)]
        public float volume = 1;
    }

    public Ambience[] ambience;

    /// <summary>
    /// The fade-out last started on each ambience source.
    /// </summary>
    Dictionary<AudioSource, Coroutine> fadeOuts = new Dictionary<AudioSource, Coroutine>();

    [System.Serializable]
    public class Ambience
    {
        public string name;
        public bool loop;
        public AudioClip clip;
        [HideInInspector]
        public AudioSource source;
        [Range(0, 1)]
        public float volume = 1;
    }

    public void Play(string sound)
    {
        // A name missing from sfxs plays nothing; GetIndex has logged it.
        if (GetIndex(sound) == -1)
        {
            return;
        }
        // PlayOneShot lets several effects overlap on the one shared source, each at its own clip
        // volume.
        source.PlayOneShot(sfxs[GetIndex(sound)].clip, sfxs[GetIndex(sound)].volume);
    }
    public void PlayAmbience(int sound)
    {
        if (ambience[sound] == null)
        {
            Debug.LogError("Ambience missing");
            return;
        }
        // A fade-out still running would stop the source after the fade-in, so it is stopped with
        // the source, which then fades in again.
        if (fadeOuts.Remove(ambience[sound].source, out var fadeOut))
        {
            StopCoroutine(fadeOut);
            ambience[sound].source.Stop();
        }
        if (!ambience[sound].source.isPlaying)
        {
            // The fade-in lasts one second in 50 steps: the volume rises by 0.02 every 0.02 s,
            // from 0 up to 1.
            StartCoroutine(FadeCo(1, false, 50, ambience[sound].source));
        }
    }

    public void StopAmbience(int sound, bool stopAll)
    {
        if (stopAll)
        {
            // Only sources that are still playing are faded, so silent entries get no coroutine.
            foreach (var item in ambience)
            {
                if (item.source.isPlaying)
                {
                    FadeOut(item.source);
                }
            }
        }
        else
        {
            // On this path the entry is faded whether or not it is playing.
            FadeOut(ambience[sound].source);
        }
    }

    /// <summary>
    /// Fades the source out in place of a fade-out still running on it, so that only the one
    /// recorded can stop it.
    /// </summary>
    void FadeOut(AudioSource source)
    {
        if (fadeOuts.Remove(source, out var running))
        {
            StopCoroutine(running);
        }
        // The fade-out lasts half a second in 50 steps: the volume drops by 0.02 every 0.01 s,
        // then the source is stopped and disabled.
        fadeOuts[source] = StartCoroutine(FadeCo(0.5f, true, 50, source));
    }
    
    //Add source to ambience
    public void AddSourceAmbience()
    {
        foreach (var item in ambience)
        {
            item.source = gameObject.AddComponent<AudioSource>();
            item.source.loop = item.loop;
            item.source.clip = item.clip;
            // This volume holds only until the first fade sets the volume itself.
            item.source.volume = item.volume;
            item.source.outputAudioMixerGroup = ambienceMixer;
        }
    }

    //Add source to sfx
    public void AddSource()
    {
        // A single source serves every effect, and Play relies on it being set, which Awake does
        // first.
        source = gameObject.AddComponent<AudioSource>();
        source.outputAudioMixerGroup = mixer;
    }

    public int GetIndex(string name)
    {
        int i = 0;
        foreach (var item in sfxs)
        {
            if (item.name == name)
            {
                return i;
            }
            i++;
        }

        Debug.Log("No return");
        return -1;
    }

    void Awake()
    {
        AddSource();
        AddSourceAmbience();
        //Make this gameobject a singleton
        if (SM == null)
        {
            SM = this;
        }
    }

    public IEnumerator FadeCo(float time, bool fadeOut, float update, AudioSource source)
    {
        // The steps are counted by volume, not by time, so the fade takes update waits of
        // time/update seconds each.
        float timeStep = time / update;
        float volumeStep = 1 / update;

        float volume;

        if (fadeOut)
        {
            volume = 1;
            while (volume > 0)
            {
                volume -= volumeStep;
                source.volume = volume;
                yield return new WaitForSecondsRealtime(timeStep);
            }
            source.Stop();
            source.enabled = false;
        }
        else
        {
            volume = 0;
            source.enabled = true;
            source.Play();
            while (volume < 1)
            {
                volume += volumeStep;
                source.volume = volume;
                yield return new WaitForSecondsRealtime(timeStep);
            }
        }

        yield return null;
    }
}
