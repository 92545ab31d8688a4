/*
 * Plays or stops a MusicMaster song, found by songName, when Player enters the trigger. If
 * JustPlay is set, it does the same once, one second after Start. Playing uses fade; stopping uses
 * fadeOut and passes true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPoint : MonoBehaviour
{
    public bool start;

    public string songName;

    public float fade = .5f;
    public float fadeOut = .1f;
    public bool JustPlay;
    public void Use()
    {
        if (start)
            MusicMaster.MM.Play(MusicMaster.MM.songs[MusicMaster.MM.GetSongIndex(songName)], fade);
        else
            MusicMaster.MM.Stop(MusicMaster.MM.songs[MusicMaster.MM.GetSongIndex(songName)], true, fadeOut);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.name == "Player")
        {
            Use();
        }
    }

    public void Start()
    {
        StartCoroutine(JustPlayS());
    }

    IEnumerator JustPlayS()
    {
        // Real-time seconds are used, so a zero timeScale doesn't stall the wait. JustPlay is read
        // only after the wait.
        yield return new WaitForSecondsRealtime(1);
        if(JustPlay)
        {
            Use();
        }
    }
}
