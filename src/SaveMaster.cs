using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System;
using Cinemachine;
using UnityEngine.SceneManagement;

/// <summary>
/// Single scene component that writes and reads one XML save file at Application.dataPath + path.
/// </summary>
public class SaveMaster : MonoBehaviour
{
    public string path;
    
    [Serializable]
    public class SaveFile
    {
        public int level;
        public bool[] enemiesEna;
        public Vector2[] enemiesPos;
        public Vector2 playerPos;
        public string messageFromSELDEREL = "Well done, I knew this was going to happen sometime, so I made it easy for you to mess around with this file. \n But you should note that I, as the developer, don't see this as the proper way to play the game,\n and editing this file should only be done AFTER completing the game. But when your done, please dig into the file and mess around as much as you like!\n Just be aware that you should NOT do this before you are finished with the game. Also, if you mess up your savefile the it's your problem";
    }

    public static SaveMaster master;

    SaveFile file;

    /// <summary>
    /// The save being loaded, kept across the scene load until the loaded scene applies it.
    /// </summary>
    static SaveFile loading;

    

    /// <summary>
    /// Fills the file field from the current scene. Slot 0 of the enemy arrays is the "Enemies"
    /// object itself, since GetComponentsInChildren includes the root; nested children are counted
    /// too, inactive ones included.
    /// </summary>
    public void AddDataToData()
    {
        var enemies = GameObject.Find("Enemies");

        // Arrays are sized by one hierarchy walk, so LoadDataToWorld must find the same objects in
        // the same order to apply each slot to the right one.
        bool[] enableEnemies = new bool[enemies.GetComponentsInChildren<Transform>(true).Length];
        Vector2[] positionEnemies = new Vector2[enemies.GetComponentsInChildren<Transform>(true).Length];
        int at = 0;
        if (enemies.GetComponentsInChildren<Transform>(true).Length != 0)
        {
            foreach (Transform enemy in enemies.GetComponentsInChildren<Transform>(true))
            {
                enableEnemies[at] = enemy.gameObject.activeSelf;
                positionEnemies[at] = enemy.position;

                at += 1;
            }
        }

        file = new SaveFile();
        file.level = SceneManager.GetActiveScene().buildIndex;
        file.enemiesEna = enableEnemies;
        file.enemiesPos = positionEnemies;
        file.playerPos = GameObject.Find("Player").transform.position;
    }

    /// <summary>
    /// Serializes the file field built by AddDataToData; FileMode.Create overwrites an existing
    /// save.
    /// </summary>
    public void Save(SaveFile data)
    {
        XmlSerializer xml = new XmlSerializer(typeof(SaveFile));
        FileStream stream = new FileStream(Application.dataPath + path, FileMode.Create);

        xml.Serialize(stream, file);
        stream.Close();
    }

    /// <summary>
    /// Only the first instance becomes master; a later one removes just this component, not its
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (master == null)
        {
            master = this;
        }
        else
        {
            Destroy(this);
        }
    }

    

    /// <summary>
    /// Loads the saved level; once it has started, its SaveMaster calls again with the same data,
    /// which then applies entries by position in the hierarchy walk. A scene with more enemy
    /// transforms than saved entries runs past the arrays and throws.
    /// </summary>
    public void LoadDataToWorld(SaveFile data)
    {
        if (loading != data)
        {
            loading = data;
            // The saved build index picks the scene to load.
            SceneManager.LoadScene(data.level);
            return;
        }
        loading = null;

        var enemies = GameObject.Find("Enemies");

        int at = 0;
        if (enemies.GetComponentsInChildren<Transform>(true).Length != 0)
        {
            foreach (Transform enemy in enemies.GetComponentsInChildren<Transform>(true))
            {
                enemy.gameObject.SetActive(data.enemiesEna[at]);
                enemy.position = data.enemiesPos[at];

                at += 1;
            }
        }

        if (GameObject.Find("Player") == null)
        {
            Debug.LogError("Player missing");
        }

        GameObject.Find("Player").transform.position = data.playerPos;
    }

    /// <summary>
    /// A load started by LoadDataToWorld goes on in the loaded scene, a frame after it starts, so
    /// that the player has spawned before the saved position is applied.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        if (loading != null)
        {
            LoadDataToWorld(loading);
        }
    }

    /// <summary>
    /// FileMode.Open throws if no save exists at the path.
    /// </summary>
    public SaveFile Load()
    {
        XmlSerializer xml = new XmlSerializer(typeof(SaveFile));
        using FileStream stream = new FileStream(Application.dataPath + path, FileMode.Open);

        XmlReaderSettings settings = new XmlReaderSettings();
        // Any DTD in the file makes reading throw instead of being processed, and with no resolver
        // no external entities are fetched.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        XmlReader reader = XmlReader.Create(stream, settings);

        // A null result can come back if the root element does not cast to SaveFile.
        return xml.Deserialize(reader) as SaveFile;
    }
}
