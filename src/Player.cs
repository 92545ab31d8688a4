/*
 * Drives a 2D platformer character: Update turns jump and dash key presses into flags, and
 * FixedUpdate calls MovePlayer, which acts on them and clears them every physics step. MovePlayer
 * refreshes contact timers from overlaps against jumpableLayer. It then applies horizontal
 * impulses, ground, coyote and wall jumps, gravity scaling and dashes, and passes velocity,
 * contact and slope state to the animator. Coroutines finish timed effects: DashSlowdown and
 * EndDash close a dash, and LandingSlide spreads a landing push over five physics steps. The
 * static player field exposes this instance and its Rigidbody2D to other scripts, and Die and
 * Respawn go through a transition animator and a SceneMaster object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    #region Create player class
    /// <summary>
    /// Bundles the object, script, transform and body of the player so other scripts can reach them
    /// through one static reference.
    /// </summary>
    public class VisiblePlayer
    {
        public GameObject obj;
        public Player scr;
        public Transform tr;
        public Rigidbody2D rb;

        public VisiblePlayer(GameObject gameObject, Player playerScript, Transform transform, Rigidbody2D rigidbody)
        {
            obj = gameObject;
            scr = playerScript;
            tr = transform;
            rb = rigidbody;
        }
    }
    /// <summary>
    /// Assigned in Awake, so with several Player objects it refers to whichever woke last.
    /// </summary>
    [HideInInspector]
    public static VisiblePlayer player;
    #endregion

    [Header("Movement")]
    public float max;
    public float acceleration;
    public float jumpHeight;
    public float slowingVelocity;
    public Vector2 wallJumpMult;
    public float coyoteTime;
    /// <summary>
    /// Fraction of x velocity removed per step when no direction is held, e.g. 0.2 at velocity 10
    /// gives an impulse of -2.
    /// </summary>
    public float manualDrag;
    [Range(0, 1)]
    public float airForceMult;
    /// <summary>
    /// Gravity scales replace the default of 3 while holding down, or while holding up during a
    /// rising jump.
    /// </summary>
    [Range(3, 10)]
    public float downGravity;
    [Range(1, 3)]
    public float upGravity;
    /// <summary>
    /// Seconds after a dash before canDash returns, with separate values for air and ground.
    /// </summary>
    public float dashRegain;
    public float dashRegainGround;
    public float dashForce;
    /// <summary>
    /// Dash length in seconds: EndDash restores gravity after it, and DashSlowdown brakes at 80% of
    /// it.
    /// </summary>
    [Range(0, 1)]
    public float noGravTime;

    [Header("References")]
    public Rigidbody2D rb;
    public Transform feetPoint;
    public Vector2 feetSize;
    public Transform leftPoint;
    public Transform rightPoint;
    public float sideGrabLength;
    public LayerMask jumpableLayer;
    public Animator animator;
    public Transform derotator;

    /// <summary>
    /// Six offsets from the player's position: indices 0 to 2 test a slope on one side and 3 to 5
    /// on the other, each further point meaning a steeper angle.
    /// </summary>
    public Vector3[] FeetPoints;
    /// <summary>
    /// Index 0 is the left wall probe and index 1 the right; a side counts as a wall only when its
    /// probe overlaps.
    /// </summary>
    public Vector3[] wallGrabPoints;

    public Material materialDash;
    public Material materialStandard;
    public SpriteRenderer renderer;
    public GameObject light;

    public Animator transitionAnimator;
    public CinemachineCameraShaker shaker;
    public ParticleSystem particleDash;
    public Light2D lightDash;

    /// <summary>
    /// willJump and willDash are set in Update and consumed in the next MovePlayer; useJumpGrav
    /// allows the lighter upGravity only after a real jump.
    /// </summary>
    private bool willJump, useJumpGrav;
    private float timeSncJump;
    private bool willDash;
    private bool dashed;
    /// <summary>
    /// Seconds since each probe last touched jumpableLayer; comparing them to coyoteTime lets a
    /// jump start shortly after leaving ground or wall.
    /// </summary>
    private float TimeSncFeetPoint, TimeSncLeftPoint, TimeSncRightPoint, timeSncDash;
    private bool canDash = true;
    private bool groundedLastFrame;
    private float ySpeedLastFrame;
    private float xSpeedAvaraged;
    /// <summary>
    /// Ring buffer of the last five x velocities, written at xSpeedIndex and averaged into
    /// xSpeedAvaraged.
    /// </summary>
    private float[] xSpeeds = new float[5];
    private int xSpeedIndex;
    private int FeetAngle;
    [HideInInspector]
    public bool move = true, dashing;
    private bool turnedRight;
    /// <summary>
    /// 1 normally and 0 during a dash; it multiplies every gravityScale and zeroes input forces.
    /// </summary>
    private float dashGrav = 1;

    private enum CollisionPoint
    {
        Feet,
        Left,
        Right
    }

    /// <summary>
    /// Feet is a plain box overlap. A side needs both a zero-height box reaching sideGrabLength
    /// outward from its point and the matching wall grab probe to overlap, e.g. the left box is
    /// centred half a length left of leftPoint so it spans from the point outward.
    /// </summary>
    private bool CheckCollisionPoints(CollisionPoint point)
    {
        if (point == CollisionPoint.Feet)
        {
            if(Physics2D.OverlapBox(feetPoint.position, feetSize, 0, jumpableLayer))
            {
                return true;
            }
        }
        if (point == CollisionPoint.Left)
        {
            if (Physics2D.OverlapBox(new Vector2(leftPoint.position.x - sideGrabLength / 2, leftPoint.position.y), new Vector2(sideGrabLength, 0), 0, jumpableLayer))
            {
                if (Physics2D.OverlapPoint(transform.position + wallGrabPoints[0], jumpableLayer))
                {
                    return true;
                }
            }
        }
        if (point == CollisionPoint.Right)
        {
            if (Physics2D.OverlapBox(new Vector2(rightPoint.position.x + sideGrabLength / 2, rightPoint.position.y), new Vector2(sideGrabLength, 0), 0, jumpableLayer))
            {
                if (Physics2D.OverlapPoint(transform.position + wallGrabPoints[1], jumpableLayer))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Each timer grows by one fixed step and resets to zero on contact, so it holds the time since
    /// the last touch.
    /// </summary>
    private void SetTimeSncPoints()
    {
        TimeSncFeetPoint += Time.fixedDeltaTime;
        TimeSncRightPoint += Time.fixedDeltaTime;
        TimeSncLeftPoint += Time.fixedDeltaTime;
        if (CheckCollisionPoints(CollisionPoint.Feet)) { TimeSncFeetPoint = 0; }
        if (CheckCollisionPoints(CollisionPoint.Left)) { TimeSncLeftPoint = 0; }
        if (CheckCollisionPoints(CollisionPoint.Right)) { TimeSncRightPoint = 0; }
    }

    /// <summary>
    /// Runs once per FixedUpdate; the order matters because later steps read timers, flags and the
    /// speed average set earlier in the same call or by the previous step.
    /// </summary>
    private void MovePlayer()
    {
        SetTimeSncPoints();
        Vector2 force = Vector2.zero;
        if (move)
        {
            // Only one of left or right may be held. Below max toward the input, the code pushes
            // by acceleration, or brakes at twice manualDrag if moving faster than max the other
            // way; e.g. max 10, velocity 12 right, holding left, manualDrag 0.1 gives -2.4.
            // Already at max it only drags lightly on the ground.
            if (Input.GetKey(Controls.c.left) && !Input.GetKey(Controls.c.right))
            {
                turnedRight = false;
                if (rb.velocity.x > -max)
                {
                    if (rb.velocity.x > max)
                    {
                        force.x = -rb.velocity.x * manualDrag * 2;
                    }
                    else
                    {
                        force.x = -acceleration;
                    }
                }
                else if (CheckCollisionPoints(CollisionPoint.Feet))
                {
                    force.x = -rb.velocity.x * manualDrag * 0.5f;
                }
            }
            if (Input.GetKey(Controls.c.right) && !Input.GetKey(Controls.c.left))
            {
                turnedRight = true;
                if (rb.velocity.x < max)
                {
                    if (rb.velocity.x < -max)
                    {
                        force.x = -rb.velocity.x * manualDrag * 2;
                    }
                    else
                    {
                        force.x = acceleration;
                    }
                }
                else if (CheckCollisionPoints(CollisionPoint.Feet))
                {
                    force.x = -rb.velocity.x * manualDrag * 0.5f;
                }
            }
        }
        // With both keys held no branch runs, so no horizontal force is added.
        if (!Input.GetKey(Controls.c.left) && !Input.GetKey(Controls.c.right))
        {
            force.x = -rb.velocity.x * manualDrag;
        }
        // A dash must keep its own velocity, so input forces are discarded while gravity is off.
        if (dashGrav == 0)
        {
            force = Vector2.zero;
        }
        rb.AddForce(force, ForceMode2D.Impulse);

        force = Vector2.zero;
        // Priority is ground jump, then left wall, then right wall; a wall counts if touched now
        // or within coyoteTime.
        if (move && willJump)
        {
            if (TimeSncFeetPoint < coyoteTime)
            {
                SFXMaster.SM.Play("PlayerJump");
                animator.SetBool("JumpGround", true);
                force.y = jumpHeight;
                useJumpGrav = true;
                timeSncJump = 0;
            }
            else if (TimeSncLeftPoint < coyoteTime || CheckCollisionPoints(CollisionPoint.Left))
            {
                SFXMaster.SM.Play("PlayerJump");
                animator.SetBool("JumpWall", true);
                timeSncJump = 0;
                // Cancels x velocity and half the y velocity so the wall jump starts from a
                // predictable state.
                rb.AddForce(new Vector2(-rb.velocity.x, -rb.velocity.y / 2), ForceMode2D.Impulse);
                if (rb.velocity.y < 0)
                {
                    // When falling, the remaining downward speed is cancelled, then the jump is
                    // added; e.g. wallJumpMult.y 1, jumpHeight 20, averaged x speed 8 gives 20 + 4
                    // = 24.
                    force.y = -rb.velocity.y + (wallJumpMult.y * jumpHeight + Mathf.Abs(xSpeedAvaraged) / 2);
                }
                else
                {
                    force.y = wallJumpMult.y * jumpHeight + Mathf.Abs(xSpeedAvaraged / 2);
                }
                // The left wall pushes the player right; the right wall branch uses the negated
                // value.
                force.x = wallJumpMult.x * jumpHeight;
                useJumpGrav = true;
            }
            else if (TimeSncRightPoint < coyoteTime || CheckCollisionPoints(CollisionPoint.Right))
            {
                SFXMaster.SM.Play("PlayerJump");
                animator.SetBool("JumpWall", true);
                timeSncJump = 0;
                rb.AddForce(new Vector2(-rb.velocity.x, -rb.velocity.y / 2), ForceMode2D.Impulse);
                if (rb.velocity.y < 0)
                {
                    force.y = -rb.velocity.y + (wallJumpMult.y * jumpHeight + Mathf.Abs(xSpeedAvaraged) / 2);
                    Debug.Log(xSpeedAvaraged);
                }
                else
                {
                    force.y = wallJumpMult.y * jumpHeight + Mathf.Abs(xSpeedAvaraged / 2);
                }
                force.x = -wallJumpMult.x * jumpHeight;
                useJumpGrav = true;
            }
        }

        if (Input.GetKey(Controls.c.up) && rb.velocity.y > 0 && useJumpGrav)
        {
            rb.gravityScale = upGravity * dashGrav;
        }
        else if (Input.GetKey(Controls.c.down))
        {
            rb.gravityScale = downGravity * dashGrav;
        }
        else
        {
            rb.gravityScale = 3 * dashGrav;
        }

        rb.AddForce(force, ForceMode2D.Impulse);
        force = Vector2.zero;
        // Waiting 0.05 s keeps the jump step itself, with feet still overlapping, from clearing
        // the jump state at once.
        if (CheckCollisionPoints(CollisionPoint.Feet) && timeSncJump > 0.05f)
        {
            useJumpGrav = false;
            animator.SetBool("JumpWall", false);
            animator.SetBool("JumpGround", false);
        }

        willJump = false;
        timeSncJump += Time.deltaTime;

        // Averaged before storing this step's velocity, so it covers the five previous steps; the
        // wall jump above used the value from the step before.
        xSpeedAvaraged = xSpeeds[0] + xSpeeds[1] + xSpeeds[2] + xSpeeds[3] + xSpeeds[4];
        xSpeedAvaraged /= 5;

        xSpeeds[xSpeedIndex] = rb.velocity.x;
        if (xSpeedIndex < 4) { xSpeedIndex++; }
        else { xSpeedIndex = 0; }

        // A dash needs both a ground touch since the last dash (dashed) and the cooldown
        // (canDash).
        if (move && willDash)
        {
            if (!dashed && canDash)
            {
                JuiceDash();

                animator.SetBool("Dash", true);
                SFXMaster.SM.Play("PlayerDash");
                animator.SetBool("JumpGround", false);
                animator.SetBool("JumpWall", false);
                timeSncDash = 0;
                useJumpGrav = false;
                dashGrav = 0;
                rb.gravityScale = 0;
                dashing = true;
                canDash = false;

                Vector2 dashForceAdd = Vector2.zero;
                // Vertical input sets the direction and cancels any velocity opposite to it.
                if (Input.GetKey(Controls.c.up))
                {
                    dashForceAdd.y = 1;
                    if (rb.velocity.y < 0)
                    {
                        rb.AddForce(new Vector2(0, -rb.velocity.y), ForceMode2D.Impulse);
                    }
                }
                else if (Input.GetKey(Controls.c.down))
                {
                    dashForceAdd.y = -1;
                    if (rb.velocity.y > 0)
                    {
                        rb.AddForce(new Vector2(0, -rb.velocity.y), ForceMode2D.Impulse);
                    }
                }


                if (Input.GetKey(Controls.c.left))
                {
                    dashForceAdd.x = -1;
                    if (rb.velocity.x > 0)
                    {
                        rb.AddForce(new Vector2(-rb.velocity.x, 0), ForceMode2D.Impulse);
                    }
                }
                else if (Input.GetKey(Controls.c.right))
                {
                    dashForceAdd.x = 1;
                    if (rb.velocity.x < 0)
                    {
                        rb.AddForce(new Vector2(-rb.velocity.x, 0), ForceMode2D.Impulse);
                    }
                }
                else if (Input.GetKey(Controls.c.up) && rb.velocity.y > 0)
                {
                    dashForceAdd.y = 0.8f;
                }

                // With no direction held, the dash goes horizontally the way the player faces and
                // vertical speed is cancelled.
                if (dashForceAdd == Vector2.zero)
                {
                    rb.AddForce(new Vector2(0, -rb.velocity.y), ForceMode2D.Impulse);
                    if (turnedRight)
                    {
                        dashForceAdd.x = 1;
                    }
                    else
                    {
                        dashForceAdd.x = -1;
                    }
                }
                else if (dashForceAdd == new Vector2(1, 1) || dashForceAdd == new Vector2(-1, 1))
                {
                    dashForceAdd *= 0.9f;
                }

                dashForceAdd *= dashForce;
                rb.AddForce(new Vector2(dashForceAdd.x * 1.2f, dashForceAdd.y * 1.5f), ForceMode2D.Impulse);
                StartCoroutine(DashSlowdown(dashForceAdd));
                dashed = true;
                willDash = false;
                StartCoroutine(EndDash());
                // DashDir codes: 0 straight up, 1 up-diagonal, 2 horizontal or no direction, 3
                // down-diagonal, 4 straight down.
                if (Input.GetKey(Controls.c.up))
                {
                    if (Input.GetKey(Controls.c.right) || Input.GetKey(Controls.c.left))
                    {
                        animator.SetInteger("DashDir", 1);
                    }
                    else
                    {
                        animator.SetInteger("DashDir", 0);
                    }
                }
                else if (Input.GetKey(Controls.c.down))
                {
                    if (Input.GetKey(Controls.c.right) || Input.GetKey(Controls.c.left))
                    {
                        animator.SetInteger("DashDir", 3);
                    }
                    else
                    {
                        animator.SetInteger("DashDir", 4);
                    }
                }
                else if (Input.GetKey(Controls.c.right) || Input.GetKey(Controls.c.left))
                {
                    animator.SetInteger("DashDir", 2);
                }
                else
                {
                    animator.SetInteger("DashDir", 2);
                }
            }
        }

        // Touching ground re-arms the dash and trims a tenth of any x speed above max unless
        // dashing.
        if (CheckCollisionPoints(CollisionPoint.Feet))
        {
            dashed = false;
            if ((rb.velocity.x > max || rb.velocity.x < -max) && !dashing)
            {
                rb.AddForce(new Vector2(-rb.velocity.x / 10, 0), ForceMode2D.Impulse);
            }
        }
        else
        {
            willDash = false;
        }
        // The cooldown runs against dashRegainGround on the ground and dashRegain in the air.
        if (CheckCollisionPoints(CollisionPoint.Feet))
        {
            if (timeSncDash > dashRegainGround)
            {
                canDash = true;
            }
        }
        else
        {
            if (timeSncDash > dashRegain)
            {
                canDash = true;
            }
        }
        willDash = false;

        if (rb.velocity.x > slowingVelocity)
        {
            force.x = -rb.velocity.x / 20;
        }
        if (rb.velocity.x < -slowingVelocity)
        {
            force.x = -rb.velocity.x / 20;
        }
        if (rb.velocity.y > slowingVelocity)
        {
            force.y = -rb.velocity.y / 20;
        }
        // Holding down on the first grounded step after falling faster than 40 turns the fall
        // speed into a slide the way the player faces, halved during a dash; e.g. -50 facing right
        // gives five impulses of (10, 5).
        if (move && CheckCollisionPoints(CollisionPoint.Feet) && !groundedLastFrame && Input.GetKey(Controls.c.down) && ySpeedLastFrame < -40)
        {
            if (turnedRight)
            {
                if (dashing)
                {
                    StartCoroutine(LandingSlide(-ySpeedLastFrame / 2));
                }
                else
                {
                    StartCoroutine(LandingSlide(-ySpeedLastFrame));
                }
            }
            else if (dashing)
            {
                StartCoroutine(LandingSlide(ySpeedLastFrame / 2));
            }
            else
            {
                StartCoroutine(LandingSlide(ySpeedLastFrame));
            }
        }
        // Stored after the landing check so that check sees the previous step's fall speed.
        ySpeedLastFrame = rb.velocity.y;
        if (!CheckCollisionPoints(CollisionPoint.Feet)) { force.x *= airForceMult; }
        timeSncDash += Time.deltaTime;

        if (dashGrav == 0)
        {
            force = Vector2.zero;
        }

        // Facing is set by y rotation 0 or 180 above a small speed threshold; derotator is reset
        // to the player's position with no rotation.
        if (rb.velocity.x > 0.1)
        {
            transform.SetPositionAndRotation(transform.position, Quaternion.Euler(transform.eulerAngles.x, 0, transform.eulerAngles.z));
            derotator.SetPositionAndRotation(transform.position, Quaternion.Euler(0, 0, 0));
        }
        else if (rb.velocity.x < -0.1)
        {
            transform.SetPositionAndRotation(transform.position, Quaternion.Euler(transform.eulerAngles.x, 180, transform.eulerAngles.z));
            derotator.SetPositionAndRotation(transform.position, Quaternion.Euler(0, 0, 0));
        }
        // Touching a wall in the air turns the player to face that wall, overriding the
        // velocity-based facing.
        if (CheckCollisionPoints(CollisionPoint.Right) && !CheckCollisionPoints(CollisionPoint.Feet))
        {
            transform.SetPositionAndRotation(transform.position, Quaternion.Euler(transform.eulerAngles.x, 0, transform.eulerAngles.z));
            derotator.SetPositionAndRotation(transform.position, Quaternion.Euler(0, 0, 0));
        }
        else if (CheckCollisionPoints(CollisionPoint.Left) && !CheckCollisionPoints(CollisionPoint.Feet))
        {
            transform.SetPositionAndRotation(transform.position, Quaternion.Euler(transform.eulerAngles.x, 180, transform.eulerAngles.z));
            derotator.SetPositionAndRotation(transform.position, Quaternion.Euler(0, 0, 0));
        }

        // Run is shown only with exactly one direction held and movement enabled.
        if ((Input.GetKey(Controls.c.right) && !Input.GetKey(Controls.c.left)) || (!Input.GetKey(Controls.c.right) && Input.GetKey(Controls.c.left)))
        {
            if (move)
            {
                animator.SetBool("Run", true);
            }
            else
            {
                animator.SetBool("Run", false);
            }
        }
        else
        {
            animator.SetBool("Run", false);
        }

        // Grounded waits 0.1 s after a jump so the take-off step isn't drawn as standing.
        if (CheckCollisionPoints(CollisionPoint.Feet) && timeSncJump > 0.1f)
        {
            animator.SetBool("Grounded", true);
        }
        else
        {
            animator.SetBool("Grounded", false);
        }
        // The right wall is checked first when both sides touch.
        if (CheckCollisionPoints(CollisionPoint.Right) || CheckCollisionPoints(CollisionPoint.Left))
        {
            if (CheckCollisionPoints(CollisionPoint.Right))
            {
                if (Physics2D.OverlapPoint(transform.position + wallGrabPoints[1], jumpableLayer))
                {
                    TouchWall();
                }
            }
            else
            {
                if (Physics2D.OverlapPoint(transform.position + wallGrabPoints[0], jumpableLayer))
                {
                    TouchWall();
                }
            }
        }
        else
        {
            animator.SetBool("TouchingWall", false);
        }

        animator.SetFloat("yVel", rb.velocity.y);
        animator.SetFloat("xVel", rb.velocity.x);
        animator.SetFloat("TimeSncDash", timeSncDash + Time.deltaTime);

        // sharedMaterial is the asset itself, so this friction change reaches every collider using
        // it; low friction while steering, full friction otherwise.
        if ((Input.GetKey(Controls.c.left) && !Input.GetKey(Controls.c.right)) || (Input.GetKey(Controls.c.right) && !Input.GetKey(Controls.c.left)))
        {
            GetComponent<Collider2D>().sharedMaterial.friction = 0.1f;
        }
        else
        {
            GetComponent<Collider2D>().sharedMaterial.friction = 1;
        }

        // Each further overlapping probe on a side adds 15 degrees, up to 45; the sign flips when
        // the player faces left.
        if (Physics2D.OverlapPoint(transform.position + FeetPoints[0], jumpableLayer))
        {
            FeetAngle = 15;
            if (Physics2D.OverlapPoint(transform.position + FeetPoints[1], jumpableLayer))
            {
                FeetAngle = 30;
                if (Physics2D.OverlapPoint(transform.position + FeetPoints[2], jumpableLayer))
                {
                    FeetAngle = 45;
                }
            }
        }
        else if (Physics2D.OverlapPoint(transform.position + FeetPoints[3], jumpableLayer))
        {
            FeetAngle = -15;
            if (Physics2D.OverlapPoint(transform.position + FeetPoints[4], jumpableLayer))
            {
                FeetAngle = -30;
                if (Physics2D.OverlapPoint(transform.position + FeetPoints[5], jumpableLayer))
                {
                    FeetAngle = -45;
                }
            }
        }
        else
        {
            FeetAngle = 0;
        }
        if (transform.rotation.eulerAngles.y == 180)
        {
            FeetAngle = -FeetAngle;
        }
        animator.SetInteger("FeetAngle", FeetAngle);

        // The dash material and light show that a dash is available.
        if (!dashed && canDash) { renderer.material = materialDash; light.SetActive(true); }
        else { renderer.material = materialStandard; light.SetActive(false); }

        // The landing sound plays only on the step where ground contact begins.
        if (!groundedLastFrame && CheckCollisionPoints(CollisionPoint.Feet)) { SFXMaster.SM.Play("PlayerLand"); }
        groundedLastFrame = CheckCollisionPoints(CollisionPoint.Feet);
    }

    /// <summary>
    /// At 80% of the dash this removes 60% of velocity, or 20% if a jump started during the dash,
    /// then another third of vertical speed; e.g. a vertical speed of 30 drops to 12, then to 8.
    /// </summary>
    IEnumerator DashSlowdown(Vector2 dashForceAdd)
    {
        yield return new WaitForSeconds(noGravTime * 0.8f);
        if (!animator.GetBool("JumpGround") && !animator.GetBool("JumpWall"))
        {
            rb.AddForce(-rb.velocity * 0.6f, ForceMode2D.Impulse);
        }
        else
        {
            rb.AddForce(-rb.velocity * 0.2f, ForceMode2D.Impulse);
        }
        rb.AddForce(new Vector2(0, -rb.velocity.y / 3), ForceMode2D.Impulse);
    }
    /// <summary>
    /// Restores gravity and input forces once noGravTime has passed.
    /// </summary>
    IEnumerator EndDash()
    {
        yield return new WaitForSeconds(noGravTime);
        animator.SetBool("Dash", false);
        animator.SetFloat("TimeSncDash", 0);
        dashGrav = 1;
        dashing = false;
    }
    /// <summary>
    /// Spreads the slide over five physics steps, each adding a fifth of the speed and a small lift
    /// of 5.
    /// </summary>
    IEnumerator LandingSlide(float velocity)
    {
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForFixedUpdate();
            rb.AddForce(new Vector2(velocity / 5, 5), ForceMode2D.Impulse);
        }
    }
    /// <summary>
    /// JumpWall is kept for the first 0.1 s after a jump so the wall just left doesn't end the jump
    /// animation.
    /// </summary>
    void TouchWall()
    {
        animator.SetBool("TouchingWall", true);
        if (timeSncJump > 0.1f)
        {
            animator.SetBool("JumpWall", false);
        }
    }
    /// <summary>
    /// Leaves the dash light on for a 0.05 s flash.
    /// </summary>
    IEnumerator DisableDashLight()
    {
        yield return new WaitForSeconds(0.05f);
        lightDash.enabled = false;
    }
    /// <summary>
    /// Respawn is called by name after 0.5 s, giving the transition time to play; renaming it
    /// breaks this.
    /// </summary>
    public void Die()
    {
        transitionAnimator.SetBool("Death", true);
        Invoke("Respawn", 0.5f);
    }

    /// <summary>
    /// Looks up SceneMaster by name on each call.
    /// </summary>
    public void Respawn()
    {
        GameObject.Find("SceneMaster").GetComponent<SceneMaster>().Spawn();
        transitionAnimator.SetBool("Death", false);
    }

    /// <summary>
    /// Camera shake is optional and skipped without a shaker.
    /// </summary>
    void JuiceDash()
    {
        lightDash.enabled = true;
        StartCoroutine(DisableDashLight());
        particleDash.Play();
        if (shaker != null)
        {
            shaker.ShakeCamera(0.05f);
        }
    }

    /// <summary>
    /// Resets the time scale and removes the object at once when it has no Rigidbody2D; the dash
    /// material matches canDash starting true.
    /// </summary>
    void Awake()
    {
        Time.timeScale = 1;
        player = new VisiblePlayer(this.gameObject, this, this.gameObject.transform, rb);
        if (GetComponent<Rigidbody2D>() == null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        renderer.material = materialDash;
    }

    /// <summary>
    /// MovePlayer plays sounds through SFXMaster.SM, so without it the first scene is loaded
    /// instead.
    /// </summary>
    void Start()
    {
        if (GameObject.Find("SceneMaster") != null)
        {
            GameObject.Find("SceneMaster").GetComponent<SceneMaster>().Spawn();
        }
        if (SFXMaster.SM == null)
        {
            SceneManager.LoadScene(0);
        }
    }
    /// <summary>
    /// All movement runs in the fixed step so impulses stay frame-rate independent.
    /// </summary>
    void FixedUpdate()
    {
        MovePlayer();
    }
    /// <summary>
    /// Key-down events are read per frame here and kept as flags until the next physics step.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(Controls.c.up))
        {
            willJump = true;
        }
        if (Input.GetKeyDown(Controls.c.dash))
        {
            willDash = true;
        }
    }

    /// <summary>
    /// Probes turn red where they overlap jumpableLayer; the right wall probe shows blue when free.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(feetPoint.position, feetSize);
        Gizmos.DrawWireCube(new Vector2(rightPoint.position.x + sideGrabLength / 2, rightPoint.position.y), new Vector2(sideGrabLength, 0));
        Gizmos.DrawWireCube(new Vector2(leftPoint.position.x - sideGrabLength / 2, leftPoint.position.y), new Vector2(sideGrabLength, 0));
        foreach (Vector3 a in FeetPoints)
        {
            if (Physics2D.OverlapPoint(transform.position + a, jumpableLayer)) { Gizmos.color = Color.red; }
            else { Gizmos.color = Color.green; }
            Gizmos.DrawWireSphere(transform.position + a, 0.02f);
        }
        if (Physics2D.OverlapPoint(transform.position + wallGrabPoints[0], jumpableLayer)) { Gizmos.color = Color.red; }
        else { Gizmos.color = Color.green; }
        Gizmos.DrawWireSphere(transform.position + wallGrabPoints[0], 0.02f);
        if (Physics2D.OverlapPoint(transform.position + wallGrabPoints[1], jumpableLayer)) { Gizmos.color = Color.red; }
        else { Gizmos.color = Color.blue; }
        Gizmos.DrawWireSphere(transform.position + wallGrabPoints[1], 0.02f);
    }
}
