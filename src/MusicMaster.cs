/*
 * Plays looping music through a single instance kept in the static fields, either as whole songs
 * or as layered songs whose layers start and stop separately. Awake gives every song and layer its
 * own disabled, looping AudioSource on this object. Play, Stop, PlayLayer and StopLayer then route
 * through Fade, which cancels any fade-out recorded for a source and starts FadeCo to ramp its
 * volume. The fadeOuts dictionary is shared by Fade, StopFadeOut, PlayLayer and the fade-out
 * coroutines, which remove their own entry when they finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicMaster : MonoBehaviour
{
    public static MusicMaster MM;
    public static GameObject MMObj;

    public float fadeUpdateFrequency;
    public AudioMixerGroup mixer;

    public Song[] songs;
    public LayeredSong[] layeredSongs;
    /// <summary>
    /// This is the index into songs of the current song, or -1 when there is none.
    /// </summary>
    int songPlaying = -1;

    /// <summary>
    /// The fade-out still running on each source. A later fade or play of the source stops it, so
    /// that it cannot stop the source afterwards.
    /// </summary>
    Dictionary<AudioSource, Coroutine> fadeOuts = new Dictionary<AudioSource, Coroutine>();

    [System.Serializable]
    public class Song
    {
        public string name;
        public AudioClip song;
        [HideInInspector]
        public AudioSource source;
    }

    [System.Serializable]
    public class LayeredSong
    {
        public string name;
        public Layer[] layers;
        [System.Serializable]
        public class Layer
        {
            public AudioClip clip;
            [HideInInspector]
            public AudioSource source;
        }
    }

    //Add source to all songs
    void AddSources()
    {
        foreach (var item in songs)
        {
            item.source = gameObject.AddComponent<AudioSource>();
            item.source.clip = item.song;
            item.source.enabled = false;
            item.source.loop = true;
            item.source.outputAudioMixerGroup = mixer;
        }
        foreach (var item in layeredSongs)
        {
            foreach (var layerItem in item.layers)
            {
                layerItem.source = gameObject.AddComponent<AudioSource>();
                layerItem.source.clip = layerItem.clip;
                layerItem.source.enabled = false;
                layerItem.source.loop = true;
                layerItem.source.outputAudioMixerGroup = mixer;
            }
        }
    }

    /// <summary>
    /// It looks in songs first, then in layeredSongs, and returns the position within whichever
    /// array matched. An unmatched name logs and returns -1.
    /// </summary>
    public int GetSongIndex(string name)
    {
        int i = 0;
        foreach (var item in songs)
        {
            if (item.name == name)
            {
                return i;
            }
            i++;
        }

        i = 0;
        foreach (var item in layeredSongs)
        {
            if (item.name == name)
            {
                return i;
            }
            i++;
        }
        Debug.Log("No song returned");
        return -1;
    }

    public void Play(Song song, float fadeLength = 0)
    {
        Debug.Log("Play : " + song.name);
        // The new song is faded in before the old one is faded out, so both fades run together
        // over the same fadeLength.
        if (songPlaying != GetSongIndex(song.name))
        {
            Fade(fadeLength, false, fadeUpdateFrequency, song.source);
            // songPlaying is -1 before the first Play and after a full Stop, and this check skips
            // the fade-out in those cases.
            if (songPlaying != -1 && songs[songPlaying].source.isPlaying)
            {
                Stop(songs[songPlaying], false, fadeLength);
            }
            songPlaying = GetSongIndex(song.name);
        }
    }

    public void PlayLayer(LayeredSong.Layer layer, LayeredSong song, float fadeLength = 0)
    {
        Debug.Log("PlayLayer");
        // A layer still fading out counts as silent.
        if (!layer.source.isPlaying || fadeOuts.ContainsKey(layer.source))
        {
            // Layer 0 is the timing reference. It is started at full volume if silent, and the new
            // layer is moved to its time so the layers stay in sync.
            if (!song.layers[0].source.isPlaying || fadeOuts.ContainsKey(song.layers[0].source))
            {
                StopFadeOut(song.layers[0].source);
                song.layers[0].source.enabled = true;
                song.layers[0].source.volume = 1;
                song.layers[0].source.Play();
            }
            layer.source.time = song.layers[0].source.time;
            Fade(fadeLength, false, fadeUpdateFrequency, layer.source);
        }
    }

    public void Stop(Song song, bool fullStop, float fadeLength = 0)
    {
        Debug.Log("Stop");
        Fade(fadeLength, true, fadeUpdateFrequency, song.source);
        // A partial stop leaves songPlaying on this song, so a later Play of the same song is
        // skipped by the index check. A full stop clears it to -1.
        if (!fullStop)
        {
            songPlaying = GetSongIndex(song.name);
        }
        else
        {
            songPlaying = -1;
        }
    }

    public void StopLayer(LayeredSong.Layer layer, bool fullStop, LayeredSong song, float fadeLength = 0)
    {
        Debug.Log("StopLayer");
        if (fullStop)
        {
            foreach (var item in song.layers)
            {
                Fade(fadeLength, true, fadeUpdateFrequency, item.source);
            }
        }
        // With fullStop, the loop has already faded this layer, so this second Fade cancels that
        // fade-out and starts a fresh one in its place.
        Fade(fadeLength, true, fadeUpdateFrequency, layer.source);
    }

    void Fade(float time, bool fadeOut, float update, AudioSource source)
    {
        // Cancelling first keeps an older fade-out from stopping the source after this fade
        // begins. Fade-ins are started but not recorded.
        StopFadeOut(source);
        var fade = StartCoroutine(FadeCo(time, fadeOut, update, source));
        if (fadeOut)
        {
            fadeOuts[source] = fade;
        }
    }

    void StopFadeOut(AudioSource source)
    {
        if (fadeOuts.Remove(source, out var fadeOut))
        {
            StopCoroutine(fadeOut);
        }
    }

    public IEnumerator FadeCo(float time, bool fadeOut, float update, AudioSource source)
    {
        // As a worked example, time 2 and update 20 give 20 steps of 0.05 volume, each 0.1 s
        // apart, about 2 s in all.
        float timeStep = time / update;
        float volumeStep = 1 / update;

        float volume;

        if (fadeOut)
        {
            // A fade-out always starts from full volume, whatever the source's volume was before.
            volume = 1;
            while (volume > 0)
            {
                volume -= volumeStep;
                source.volume = volume;
                yield return new WaitForSecondsRealtime(timeStep);
            }
            source.Stop();
            source.enabled = false;
            // The entry is removed here only when the fade-out runs to the end. A fade-out that is
            // stopped early is removed by StopFadeOut instead.
            fadeOuts.Remove(source);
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

    void Awake()
    {
        AddSources();
        // Sources are added before this check, so a second instance also builds its sources before
        // its object is destroyed.
        if (MM == null)
        {
            MM = this;
            MMObj = gameObject;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
