using UnityEngine;

public class StartCutscenePoint : MonoBehaviour
{
    public void StartCutScene()
    {
        // Any exception from PlayCutscene, including a missing CutsceneMaster, is logged as a
        // missing script.
        try
        {
            GetComponent<CutsceneMaster>().PlayCutscene();
        }
        catch (System.Exception)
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
