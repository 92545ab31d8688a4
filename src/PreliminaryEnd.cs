/*
 * Provides two button actions: one opens an external invite link, the other quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreliminaryEnd : MonoBehaviour
{
    public void ToDiscord()
    {
        Debug.Log("Open discord");
        Application.OpenURL("https://discord.gg/example-invite");
    }

    public void End()
    {
        Application.Quit();
        Debug.Log("Quit");
    }
}
