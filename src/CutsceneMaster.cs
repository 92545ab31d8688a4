using UnityEngine;

/// <summary>
/// Sits beside a StartCutscenePoint. The hero has no control while the "Cutscene" bool is set, for
/// length seconds.
/// </summary>
public class CutsceneMaster : MonoBehaviour
{
    public Animator animator;
    public float length;

    public void PlayCutscene()
    {
        Player.player.scr.move = false;
        animator.SetBool("Cutscene", true);
        // Invoked by name, like Player.Respawn.
        Invoke("EndCutscene", length);
    }

    void EndCutscene()
    {
        animator.SetBool("Cutscene", false);
        Player.player.scr.move = true;
    }
}
