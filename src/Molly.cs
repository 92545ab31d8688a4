/*
 * Walks waitingPoints in order: each physics step tests the current point's box for anything on
 * playerLayer, and on overlap moves to the next index and passes it to the animator as Point.
 */
using UnityEngine;

public class Molly : MonoBehaviour
{
    public Animator animator;
    public LayerMask playerLayer;

    public WaitingPoint[] waitingPoints;
    int atPoint;

    private void FixedUpdate()
    {
        try
        {
            if (Physics2D.OverlapBox(waitingPoints[atPoint].pos.position, waitingPoints[atPoint].moveArea, 0, playerLayer))
            {
                Debug.Log("Next point");
                atPoint++;
                animator.SetInteger("Point", atPoint);
            }
        }
        catch (System.Exception)
        {
            // Once atPoint equals the array length, indexing throws on every step, so this message
            // repeats while atPoint stays put.
            Debug.Log("Last point has been reached");
        }
    }

    private void OnDrawGizmos()
    {
        foreach (var waitPoint in waitingPoints)
        {
            Gizmos.DrawIcon(waitPoint.pos.position, "WaitPlace.tif");
            Gizmos.DrawWireCube(waitPoint.pos.position, waitPoint.moveArea);
        }

        Gizmos.color = Color.red;
        // The current point is redrawn in red; past the last point the throw is caught and nothing
        // is drawn.
        try
        {
            Gizmos.DrawWireCube(waitingPoints[atPoint].pos.position, waitingPoints[atPoint].moveArea);
        }
        catch (System.Exception)
        {

        }
    }

    [System.Serializable]
    public class WaitingPoint
    {
        public Transform pos;
        public Vector2 moveArea;
    }
}
