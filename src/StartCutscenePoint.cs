using UnityEngine;

public class StartCutscenePoint : MonoBehaviour
{
    public void StartCutScene()
    {
        // Only a missing CutsceneMaster is logged as a missing script; any other exception from
        // PlayCutscene is left to show as itself.
        try
        {
            GetComponent<CutsceneMaster>().PlayCutscene();
        }
        catch (System.Exception) when (GetComponent<CutsceneMaster>() == null)
        {
            Debug.LogError("Missing cutscene script");
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.name == "Player")
        {
            StartCutScene();
        }
    }
}
