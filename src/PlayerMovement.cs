/*
 * Moves the player with Rigidbody2D impulses from a mode state machine run in FixedUpdate: idle,
 * running, jumping, falling and climbing. A jump raises onJumped with its peak height when the
 * player lands, and a fall raises onFall with the drop; idol effects subscribe to both. Update
 * snaps the main camera to a grid of 16 by 9.58 rooms. Ladder triggers turn gravity off and start
 * climbing, and Interact triggers fill a list that E, Return or Space sends Interact to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// height is how far the player rose from the take-off y to the peak of the jump.
    /// </summary>
    public delegate void JumpDel(float height);
    /// <summary>
    /// height is how far the player dropped from where the fall began to its lowest point.
    /// </summary>
    public delegate void FallDel(float height);

    private enum PlayerMode
    {
        IDLE, RUNNING, CLIMBING, FALLING, JUMPING
    }
    private IdolGameLogic logic;
    private Animator anim;
    private PlayerMode playerMode;
    private Rigidbody2D r2d;
    /// <summary>
    /// Horizontal impulses are added only while the horizontal speed is below this, so speed can
    /// pass it by up to one impulse.
    /// </summary>
    public float max_x_velocity = 1;
    /// <summary>
    /// Impulse added per physics step while a direction key is held; climbing reuses it for up and
    /// down.
    /// </summary>
    public float x_movement_velocity = 1;
    public float y_jump_velocity = 10;
    private SpriteRenderer sprite;
    private Transform t;
    private Vector3 leftScale;
    /// <summary>
    /// Facing left is the starting scale with x negated, which mirrors the sprite.
    /// </summary>
    private Vector3 rightScale;
    public JumpDel onJumped;
    private float jumpOriginY;
    private float jumpHeight;
    public FallDel onFall;
    private float fallOriginY;
    private float fallHeight;
    private Camera cam;
    private Transform cam_t;
    private List<IInteractable> currentInteractables = new List<IInteractable>();
    /// <summary>
    /// Set in every FixedUpdate by the two feet rays.
    /// </summary>
    private bool touchingFloor;


    private void Awake()
    {
        logic = GameObject.FindGameObjectWithTag("GameController").GetComponent<IdolGameLogic>();
        cam = Camera.main;
        cam_t = cam.transform;
        t = GetComponent<Transform>();
        rightScale = t.localScale;
        leftScale = rightScale;
        leftScale.x = -leftScale.x;
        sprite = GetComponent<SpriteRenderer>();
        r2d = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        anim.Play("PlayerIdle");
    }

    private void Update()
    {
        // Player at x = 10: p.x = 18, Repeat(18, 16) = 2, so the camera x is 16. At x = -10: p.x =
        // -2, Repeat gives 14, so the camera x is -16.
        Vector3 p = t.position;
        p.x += 8;
        p.y -= 5.58f;
        // x snaps down, left of the start too. For y, % keeps the sign and rounds toward zero,
        // which with the -5.58 offset keeps the start room's floor in the room at 0.
        cam_t.position = new Vector3((p.x - Mathf.Repeat(p.x, 16)), (p.y - (p.y % 9.58f)), -10);
        
    }

    void OnDrawGizmos()
    {
        // t is set only in Awake, so nothing is drawn before play starts; this shows the left one
        // of the two feet rays.
        if (t != null)
        {
            Debug.DrawRay(t.position + new Vector3(-0.5f, -1.3f, 0), Vector2.right, Color.cyan, 0.15f);
        }
    }

    private void FixedUpdate()
    {
        // Two 0.15-long rays at feet height, 1.3 below the center: one from the left side pointing
        // right, one from the right side pointing left. A hit on either one counts as floor.
        touchingFloor = Physics2D.Raycast(t.position+new Vector3(-0.5f, -1.3f, 0), Vector2.right, 0.15f);
        if (!touchingFloor)
        {
            touchingFloor = Physics2D.Raycast(t.position+new Vector3(0.5f, -1.3f, 0), Vector2.left, 0.15f);
        }

        // Speeds are read once, before any impulse this step, so every check below uses the values
        // from the start of the step.
        Vector2 velocity = r2d.velocity;
        float x = Mathf.Abs(velocity.x);
        float y = Mathf.Abs(velocity.y);
        switch (playerMode)
        {
            case PlayerMode.IDLE:                
                anim.Play("PlayerIdle");
                // Vertical speed while idle means the ground was lost; the fall is measured from
                // here.
                if (y > 0.1f)
                {
                    playerMode = PlayerMode.FALLING;
                    fallOriginY = t.position.y;
                    fallHeight = 0;
                }
                else
                {
                    if (y <= 0.1f && touchingFloor)
                    {
                        // GetKey already covers the frame of the press, so holding W jumps again
                        // at each landing.
                        if (Input.GetKeyDown(KeyCode.W) || Input.GetKey(KeyCode.W))
                        {
                            r2d.AddForce(new Vector2(0f, y_jump_velocity), ForceMode2D.Impulse);
                            playerMode = PlayerMode.JUMPING;
                            jumpOriginY = t.position.y;
                            jumpHeight = 0;                            
                        }
                    }
                    // With max_x_velocity 1 and a speed of 0.9, one more impulse of 1 on a body of
                    // mass 1 gives about 1.9. With D and A both held, the two impulses cancel.
                    if (x < max_x_velocity)
                    {
                        if (Input.GetKeyDown(KeyCode.D) || Input.GetKey(KeyCode.D))
                        {
                            r2d.AddForce(new Vector2(x_movement_velocity, 0f), ForceMode2D.Impulse);
                            // A jump started this step keeps its mode even if a direction key is
                            // also held.
                            if (playerMode != PlayerMode.JUMPING)
                            {
                                playerMode = PlayerMode.RUNNING;
                            }
                        }
                    }
                    if (x < max_x_velocity)
                    {
                        if (Input.GetKeyDown(KeyCode.A) || Input.GetKey(KeyCode.A))
                        {
                            r2d.AddForce(new Vector2(-x_movement_velocity, 0f), ForceMode2D.Impulse);
                            if (playerMode != PlayerMode.JUMPING)
                            {
                                playerMode = PlayerMode.RUNNING;
                            }
                        }
                    }
                }
                break;
            case PlayerMode.JUMPING:
                // jumpHeight keeps the highest rise above the take-off y seen so far.
                if ((t.position.y - jumpOriginY) > jumpHeight)
                {
                    jumpHeight = (t.position.y - jumpOriginY);
                }
                anim.Play("PlayerJumping");
                // A landing needs floor under the feet and vertical speed within 0.2, looser than
                // the 0.1 used elsewhere.
                if (y <= 0.2f && touchingFloor) {
                    if (onJumped != null)
                    {
                        onJumped(jumpHeight);
                    }
                    playerMode = PlayerMode.IDLE;
                }
                break;
            case PlayerMode.FALLING:
                if ((fallOriginY - t.position.y) > fallHeight)
                {
                    fallHeight = (fallOriginY - t.position.y);
                }
                anim.Play("PlayerFalling");
                // Only a landing ends the fall: a pause mid-air or a feet ray on a wall does not.
                if (y <= 0.1f && touchingFloor)
                {
                    if (onFall != null)
                    {
                        onFall(fallHeight);
                    }
                    playerMode = PlayerMode.IDLE;
                }
                break;

            case PlayerMode.RUNNING:                
                anim.Play("PlayerRunning");
                // This early switch to idle can be overturned by the key checks below, which set
                // running again.
                if (r2d.velocity.magnitude <= 0.1f)
                {
                    playerMode = PlayerMode.IDLE;
                }
                if (y <= 0.1f && touchingFloor)
                {
                    if (Input.GetKeyDown(KeyCode.W) || Input.GetKey(KeyCode.W))
                    {
                        r2d.AddForce(new Vector2(0f, y_jump_velocity), ForceMode2D.Impulse);
                        playerMode = PlayerMode.JUMPING;
                        jumpOriginY = t.position.y;
                        jumpHeight = 0;
                    }
                }
                if (x < max_x_velocity)
                {
                    if (Input.GetKeyDown(KeyCode.D) || Input.GetKey(KeyCode.D))
                    {
                        r2d.AddForce(new Vector2(x_movement_velocity, 0f), ForceMode2D.Impulse);
                        if (playerMode != PlayerMode.JUMPING)
                        {
                            playerMode = PlayerMode.RUNNING;
                        }
                    }
                }
                if (x < max_x_velocity)
                {
                    if (Input.GetKeyDown(KeyCode.A) || Input.GetKey(KeyCode.A))
                    {
                        r2d.AddForce(new Vector2(-x_movement_velocity, 0f), ForceMode2D.Impulse);
                        if (playerMode != PlayerMode.JUMPING)
                        {
                            playerMode = PlayerMode.RUNNING;
                        }
                    }
                }
                // Vertical speed without a jump means the player ran off an edge: idle starts the
                // fall next step.
                if (r2d.velocity.magnitude <= 0.1f || y > 0.1f)
                {
                    playerMode = PlayerMode.IDLE;
                }
                break;
            case PlayerMode.CLIMBING:
                anim.Play("PlayerClimbing");
                // Velocity loses a fifth each physics step, so the player drifts to a stop when no
                // key is held.
                r2d.velocity *= 0.8f;
                // While climbing, both axes are capped at half of max_x_velocity.
                if (y < max_x_velocity/2)
                {
                    if (Input.GetKeyDown(KeyCode.W) || Input.GetKey(KeyCode.W))
                    {
                        r2d.AddForce(new Vector2(0f, x_movement_velocity), ForceMode2D.Impulse);
                    }
                }
                if (y < max_x_velocity/2)
                {
                    if (Input.GetKeyDown(KeyCode.S) || Input.GetKey(KeyCode.S))
                    {
                        r2d.AddForce(new Vector2(0f, -x_movement_velocity), ForceMode2D.Impulse);
                    }
                }
                if (x < max_x_velocity/2)
                {
                    if (Input.GetKeyDown(KeyCode.D) || Input.GetKey(KeyCode.D))
                    {
                        r2d.AddForce(new Vector2(x_movement_velocity, 0f), ForceMode2D.Impulse);
                    }
                }
                if (x < max_x_velocity/2)
                {
                    if (Input.GetKeyDown(KeyCode.A) || Input.GetKey(KeyCode.A))
                    {
                        r2d.AddForce(new Vector2(-x_movement_velocity, 0f), ForceMode2D.Impulse);
                    }
                }
                break;
        }
        Debug.Log(playerMode+" "+touchingFloor+" "+y);
        // Facing follows the horizontal velocity from the start of the step; within ±0.1 it keeps
        // the last direction.
        if (velocity.x < -0.1f)
        {
            t.localScale = leftScale;
        } else if (velocity.x > 0.1f)
        {
            t.localScale = rightScale;
        }

    }

    void OnGUI()
    {
        Event e = Event.current;
        if (e.type == EventType.KeyDown)
        {
            // These are the same keys that start the game on the title screen, so that press is
            // also sent here.
            if (e.keyCode == KeyCode.E || e.keyCode == KeyCode.Return || e.keyCode == KeyCode.Space)
            {
                SendInteract();
            }
        }

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ladder"))
        {
            // Zeroed gravity and velocity let the player hang on the ladder.
            r2d.gravityScale = 0;
            r2d.velocity = Vector3.zero;
            playerMode = PlayerMode.CLIMBING;
        }
        else if (other.CompareTag("Interact"))
        {
            IInteractable interactable = other.GetComponent<IInteractable>();
            // IndexOf keeps each interactable in the list at most once.
            if (interactable != null && currentInteractables.IndexOf(interactable) < 0)
            {
                currentInteractables.Add(interactable);
                ListInteractables();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Ladder"))
        {
            // Leaving a ladder sets gravity to 5 and starts a fall measured from this point, so
            // stepping off at either end ends in falling mode.
            r2d.gravityScale = 5;
            playerMode = PlayerMode.FALLING;
            fallOriginY = t.position.y;
            fallHeight = 0;
        }
        else if (other.CompareTag("Interact"))
        {
            IInteractable interactable = other.GetComponent<IInteractable>();
            if (interactable != null)
            {
                currentInteractables.Remove(interactable);
                ListInteractables();
            }
        }
    }


    private void ListInteractables()
    {
        // Every entry's verb is announced again, and Announce stacks them as separate lines.
        foreach (IInteractable i in currentInteractables)
        {
            Debug.Log("Interactable: "+i);
            logic.Announce(i.getInteractVerb());
        }
    }

    public void SendInteract()
    {
        // Interact goes to everything in range at once, so overlapping idols are all collected
        // with one press.
        foreach (IInteractable i in currentInteractables)
        {
            Debug.Log("Sending Interact: " + i);
            i.Interact();
        }
    }
    
}
