/*
 * Moves a 2D character left or right by setting the horizontal velocity of its Rigidbody2D, flips
 * it by scale to face the move direction, and drives the animator's Move flag. The CanMove and
 * MoverInTuturial setters can block movement. Blocking through either one also halts the body and
 * the walk animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mover : MonoBehaviour
{
    /// <summary>
    /// The X bounds are exposed read-only for other components; MoveLeft and MoveRight do not read
    /// them.
    /// </summary>
    [SerializeField] float speed;
    [SerializeField] float minXMove;
    [SerializeField] float maxXMove;
    [SerializeField] Transform dialogueOrderSprite;

    public float MinXMove
    {
        get
        {
            return minXMove;
        }
    }

    public float MaxXMove
    {
        get
        {
            return maxXMove;
        }
    }

    bool canMove = true;
    public bool CanMove
    {
        set
        {
            canMove = value;

            if (canMove == false)
            {
                rigidBody.velocity = Vector3.zero;
                animator.SetBool("Move", false);
            }
        }
    }

    bool moverInTuturial;
    public bool MoverInTuturial
    {
        set
        {
            moverInTuturial = value;

            if (moverInTuturial)
            {
                rigidBody.velocity = Vector3.zero;
                animator.SetBool("Move", false);
            }
        }
    }

    Rigidbody2D rigidBody;
    Animator animator;

    private void Awake()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        // If no Animator is found in the children, a second lookup is made on this object.
        animator = GetComponentInChildren<Animator>();
        
        if(animator == null)
        {
            animator = GetComponent<Animator>();
        }
    }

    public void MoveLeft()
    {
        if (canMove == false || moverInTuturial)
        {
            return;
        }

        // Speed is in units per second, whatever the frame rate; vertical velocity is kept so
        // gravity still applies.
        rigidBody.velocity = new Vector2(-speed, rigidBody.velocity.y);
        // A negative x scale mirrors the character so it faces left.
        transform.localScale = new Vector3(-1,1,1);

        // The dialogue sprite gets the same x sign and keeps its 1.6 y scale.
        if (dialogueOrderSprite != null)
            dialogueOrderSprite.localScale = new Vector3(-1, 1.6f, 1);

        animator.SetBool("Move", true);
    }

    public void MoveRight()
    {
        if (canMove == false || moverInTuturial)
        {
            return;
        }

        rigidBody.velocity = new Vector2(speed, rigidBody.velocity.y);
        transform.localScale = new Vector3(1, 1, 1);

        if (dialogueOrderSprite != null)
            dialogueOrderSprite.localScale = new Vector3(1, 1.6f, 1);

        animator.SetBool("Move", true);
    }

    /// <summary>
    /// Zeroes both velocity axes and runs regardless of the block flags.
    /// </summary>
    public void StopMoving()
    {
        rigidBody.velocity = Vector2.zero;
        animator.SetBool("Move", false);
    }

}
