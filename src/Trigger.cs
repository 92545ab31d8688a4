/*
 * Invokes playEvent when an object named Player enters the trigger. With useOnce set, it fires
 * only the first time.
 */
using UnityEngine;
using UnityEngine.Events;

public class Trigger : MonoBehaviour
{
    public UnityEvent playEvent;
    public LayerMask layer;

    public bool useOnce = true;
    bool used = false;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // used is set only after a Player hit, so other colliders don't consume the single use.
        if (useOnce == false || (useOnce && used == false))
        {
            if (collision.gameObject.name == "Player")
            {
                playEvent.Invoke();
                used = true;
            } 
        }
    }
}
