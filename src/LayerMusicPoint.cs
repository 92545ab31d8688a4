/*
 * Starts or stops one layer of a layered MusicMaster song when Player enters the trigger, or when
 * Use is called directly. The song is looked up by songName through GetSongIndex.
 */
using UnityEngine;

public class LayerMusicPoint : MonoBehaviour
{
    public bool start;

    public string songName;

    public int layer;
    public bool stopAll;

    public float fade = .5f;

    public void Use()
    {
        // Start plays layer with fade; otherwise StopLayer also receives stopAll.
        if (start)
            MusicMaster.MM.PlayLayer(MusicMaster.MM.layeredSongs[MusicMaster.MM.GetSongIndex(songName)].layers[layer], MusicMaster.MM.layeredSongs[MusicMaster.MM.GetSongIndex(songName)], fade);
        else
            MusicMaster.MM.StopLayer(MusicMaster.MM.layeredSongs[MusicMaster.MM.GetSongIndex(songName)].layers[layer], stopAll, MusicMaster.MM.layeredSongs[MusicMaster.MM.GetSongIndex(songName)], fade);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.name == "Player")
        {
            Use();
        }
    }
}
