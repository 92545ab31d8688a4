/*
 * Each physics step, when the player is inside a square of half-width activeDist around the enemy,
 * the enemy gets a sideways impulse toward the player, and a player higher up schedules a jump
 * that fires after the delay only if the feet point overlaps jumpLayer. Touching or leaving an
 * object on layer 8 deactivates the enemy if that object's Player is dashing, and otherwise calls
 * its Die. The gizmo draws the same square.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{

    /// <summary>
    /// Half the side of the square the player must be inside; the bounds are strict, so a player
    /// exactly on an edge is outside.
    /// </summary>
    public float activeDist;

    public Rigidbody2D rb;

    public float speed;
    public float jump;

    public float delay;

    public Transform feet;
    public LayerMask jumpLayer;

    /// <summary>
    /// Earliest Time.time at which another jump coroutine may start.
    /// </summary>
    float nextJump;

    void FixedUpdate()
    {
        Move();
    }

    void Move()
    {
        bool Inside()
        {
            if (Player.player.tr.position.x < transform.position.x + activeDist)
            {
                if (Player.player.tr.position.x > transform.position.x - activeDist)
                {
                    if (Player.player.tr.position.y < transform.position.y + activeDist)
                    {
                        if (Player.player.tr.position.y > transform.position.y - activeDist)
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
                // The impulse is added on every physics step in range, so velocity builds up over
                // steps instead of being set to speed.
                rb.AddForce(new Vector2(1, 0) * speed, ForceMode2D.Impulse);
            }
            else
            {
                rb.AddForce(new Vector2(-1, 0) * speed, ForceMode2D.Impulse);
            }

            // A jump coroutine starts when the player is more than 0.2 above, at most one per
            // delay, so pending coroutines cannot find the same ground and stack their jumps.
            if (Player.player.tr.position.y > transform.position.y + 0.2f && Time.time >= nextJump)
            {
                nextJump = Time.time + delay;
                StartCoroutine(DelayedJump());
            }
        }

    }

    IEnumerator DelayedJump()
    {
        yield return new WaitForSeconds(delay);

        // Ground is tested only after the wait, so the jump fires only if the feet point overlaps
        // jumpLayer at that moment; otherwise the coroutine ends with no jump.
        if (Physics2D.OverlapPoint(feet.position, jumpLayer))
        {
            rb.AddForce(new Vector2(0, 1) * jump, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Deactivates the enemy, so that a save still holds its slot and records it as off.
    /// </summary>
    public void Destroy()
    {
        gameObject.SetActive(false);
    }

    private void OnCollisionEnter2D(Collision2D collision)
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

    /// <summary>
    /// Runs the same check as entering, judged by the dashing state at the moment contact ends.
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
        // Each side is activeDist * 2, matching the region Inside tests; for example, activeDist 3
        // draws a 6 by 6 square.
        Gizmos.DrawWireCube(transform.position, new Vector2(activeDist * 2, activeDist * 2));
    }
}
