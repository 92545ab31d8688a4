using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{

    public float activeDist;

    public Rigidbody2D rb;

    public float speed;
    public float jump;

    public float delay;

    public Transform feet;
    public LayerMask jumpLayer;

    void FixedUpdate()
    {
        Move();
    }

    void Move()
    {
        // True when the player is within activeDist on both axes, a square of side 2 * activeDist.
        bool Inside()
        {
            if (Player.player.tr.position.x < transform.position.x + activeDist)
            {
                if (Player.player.tr.position.x > transform.position.x + -activeDist)
                {
                    if (Player.player.tr.position.y < transform.position.y + activeDist)
                    {
                        if (Player.player.tr.position.y > transform.position.y + -activeDist)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        if (Inside())
        {
            if (Player.player.tr.position.x > transform.position.x)
            {
                // An impulse is added every physics step while the player is in range, so speed
                // keeps building with no cap.
                rb.AddForce(new Vector2(1, 0) * speed, ForceMode2D.Impulse);
            }
            else
            {
                rb.AddForce(new Vector2(-1, 0) * speed, ForceMode2D.Impulse);
            }

            // A new jump coroutine starts on every step the player is more than 0.2 above, so
            // several can be pending at once.
            if (Player.player.tr.position.y > transform.position.y + 0.2f)
            {
                StartCoroutine(DelayedJump());
            }
        }

    }

    IEnumerator DelayedJump()
    {
        yield return new WaitForSeconds(delay);

        // Ground is checked after the delay, so only coroutines that find feet on jumpLayer then
        // push.
        if (Physics2D.OverlapPoint(feet.position, jumpLayer))
        {
            rb.AddForce(new Vector2(0, 1) * jump, ForceMode2D.Impulse);
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Layer 8 objects are expected to carry a Player component; a dashing player destroys the
        // enemy, otherwise the player dies.
        if (collision.gameObject.layer == 8)
        {
            if (collision.gameObject.GetComponent<Player>().dashing)
            {
                Destroy();
                return;
            }

            collision.gameObject.GetComponent<Player>().Die();
        }
    }

    /// <summary>
    /// The same rule applies when contact ends.
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.layer == 8)
        {
            if (collision.gameObject.GetComponent<Player>().dashing)
            {
                Destroy();
                return;
            }

            collision.gameObject.GetComponent<Player>().Die();
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position, new Vector2(activeDist, activeDist));
    }
}
