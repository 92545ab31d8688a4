/*
 * Loads the scene at build index sceneToLoad when any 2D collider enters this trigger, after
 * storing this door's index in SceneMaster. With fadeOut, it sets Exit on the SceneTransitions
 * animator, if one exists, and loads one second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Door : MonoBehaviour
{
    public int index;
    public int sceneToLoad;

    public bool fadeOut = true;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Contacts in the first 0.1 seconds after a scene loads are ignored.
        if (Time.timeSinceLevelLoad > .1f)
        {
            SceneMaster.doorPoint = index;
            SceneMaster.lastInDoor = true;

            Load();
        }
    }

    public void Load()
    {
        if (fadeOut)
        {
            if (GameObject.Find("SceneTransitions"))
            {
                GameObject.Find("SceneTransitions").GetComponent<Animator>().SetBool("Exit", true);
            }
        }
        else
        {
            Invoke("LoadScene", 0f);
        }


        Invoke("LoadScene", 1f);
    }
    
    private void LoadScene()
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}
