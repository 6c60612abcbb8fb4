/*
 * Moves the player character left and right, either from hold-to-walk buttons or toward a target
 * x, within limits taken from Story_EnvManager. The button handlers set goLeft, goRight and
 * isRunning, and Update turns these flags into motion, sprite flipping through localScale, Walk
 * and Run animator flags and footstep sounds. MoveToPos drives the same flags, and Update ends the
 * move near the target and fires its callback once. Button input is ignored while an automatic
 * move runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Story_CharacterMove : MonoBehaviour
{
    public CharacterBase MyDriver;

    private bool isAutoMove;
    private bool goRight;
    private bool goLeft;
    private bool isRunning;

    private float limitMinX;
    private float limitMaxX;

    private int shipmentindex;

    private bool isWind;

    private bool isWindRight;

    public AudioSource _sfxSource;
    public AudioClip[] FootStetpSfxs;


    /// <summary>
    /// True while a direction flag is set or an automatic move is on, even when a limit has stopped
    /// the motion.
    /// </summary>
    public bool IsMoving()
    {
        if (goLeft)
            return true;
        if (goRight)
            return true;
        if (isAutoMove)
            return true;
        return false;
    }

    public void Active(Vector3 pos)
    {
        goLeft = false;
        goRight = false;
        // Limits for the current environment are loaded, and the old position clamped, before the
        // new position is applied.
        RefreshEnv();
        MyDriver.MyTransform.position = pos;

        MyDriver.Spawn(pos);
        for (int i = 0; i < MyDriver.Avatars.Length; i++)
        {
            MyDriver.Avatars[i].Animator.SetFloat("WalkSpeed", MyDriver.StepValue);
        }
    }

    public void RefreshEnv()
    {
        limitMinX = Story_EnvManager.Instance.GetLimitedLeft(Story_EnvManager.Instance.GetEnv().PlayerLeftLimit);
        limitMaxX = Story_EnvManager.Instance.GetLimitedRight(Story_EnvManager.Instance.GetEnv().PlayerRightLimit);

        if (MyDriver.MyTransform.position.x < limitMinX)
        {
            Vector3 tempPos = MyDriver.MyTransform.position;
            tempPos.x = limitMinX;
            MyDriver.MyTransform.position = tempPos;
        }

        if (MyDriver.MyTransform.position.x > limitMaxX)
        {
            Vector3 tempPos = MyDriver.MyTransform.position;
            tempPos.x = limitMaxX;
            MyDriver.MyTransform.position = tempPos;
        }
    }

    public void OnClickRight_Down()
    {
        if (isAutoMove)
            return;
        // A press counts only when neither direction is held, so the two directions are never
        // active together.
        if (goLeft == false && goRight == false)
        {
            goRight = true;
            // A double tap makes the character run: releasing right at 5.0 s and pressing it again
            // at 5.2 s gives 0.2 < 0.3, so isRunning becomes true.
            if (Time.time - rightLastTap < 0.3f)
            {
                isRunning = true;
            }
            else
            {
                isRunning = false;
            }
        }

    }

    public void OnClickRight_Up()
    {
        if (isAutoMove)
            return;

        if (goRight)
        {
            isRunning = false;
        }
        goRight = false;
        // The release time is stored for the double-tap test in OnClickRight_Down.
        rightLastTap = Time.time;
    }

    public void OnClickLeft_Down()
    {
        if (isAutoMove)
            return;

        if (goLeft == false && goRight == false)
        {
            goLeft = true;
            if (Time.time - leftLastTap < 0.3f)
            {
                isRunning = true;
            }
            else
            {
                isRunning = false;
            }
        }

    }

    public void OnClickLeft_Up()
    {
        if (isAutoMove)
            return;

        if (goLeft)
        {
            isRunning = false;
        }
        goLeft = false;
        // The same double-tap bookkeeping as the right button, kept separately for left.
        leftLastTap = Time.time;
    }

    /// <summary>
    /// Facing is the sign of localScale.x, with 1 facing right and -1 facing left, the same values
    /// Update uses.
    /// </summary>
    public void SetForward(bool lookRight)
    {
        if (lookRight)
        {
            MyDriver.MyTransform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            MyDriver.MyTransform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public void GoToDig()
    {
        for (int i = 0; i < MyDriver.Avatars.Length; i++)
        {
            // Set on every avatar, so each variant's Animator holds the same Dig value.
            MyDriver.Avatars[i].Animator.SetBool("Dig", true);
        }
    }

    public void BackFromDig()
    {
        for (int i = 0; i < MyDriver.Avatars.Length; i++)
        {
            MyDriver.Avatars[i].Animator.SetBool("Dig", false);
        }
    }

    float rightLastTap;
    float leftLastTap;

    /// <summary>
    /// Set while a clip plays; endFootStep clears it after the clip's length, or at once when the
    /// character stops.
    /// </summary>
    bool footstepPlaying;
    void playFootStep()
    {
        if (footstepPlaying)
        {
            return;
        }
        // A clip already playing on the shared source, footstep or not, also blocks a new
        // footstep.
        if (!_sfxSource.isPlaying)
        {
            footstepPlaying = true;
            _sfxSource.clip = FootStetpSfxs[UnityEngine.Random.Range(0, FootStetpSfxs.Length)];
            _sfxSource.Play();
            Invoke(nameof(endFootStep), _sfxSource.clip.length);
        }
    }
    void endFootStep()
    {
        footstepPlaying = false;
    }

    float moveSpeed;

    Action end_MoveToPos;

    float targetAutoWalk;
    void Update()
    {
        if (MyDriver != null)
        {
            // Speed and the Run flag are set every frame from isRunning, on all avatars.
            if (isRunning)
            {
                moveSpeed = MyDriver.RunStepValue;
                for (int i = 0; i < MyDriver.Avatars.Length; i++)
                {
                    MyDriver.Avatars[i].Animator.SetBool("Run", true);
                }
            }
            else
            {
                moveSpeed = MyDriver.StepValue;

                for (int i = 0; i < MyDriver.Avatars.Length; i++)
                {
                    MyDriver.Avatars[i].Animator.SetBool("Run", false);
                }
            }
            if (goRight)
            {
                playFootStep();
                // The step is tested before it is taken, so x never passes limitMaxX; at the edge
                // Walk turns off while goRight stays set.
                if (MyDriver.MyTransform.position.x + moveSpeed * Time.deltaTime <= limitMaxX)
                {
                    MyDriver.MyTransform.localScale = new Vector3(1, 1, 1);



                    for (int i = 0; i < MyDriver.Avatars.Length; i++)
                    {
                        MyDriver.Avatars[i].Animator.SetBool("Walk", true);
                    }


                    MyDriver.MyTransform.Translate(moveSpeed * Time.deltaTime, 0, 0);
                }
                else
                {

                    for (int i = 0; i < MyDriver.Avatars.Length; i++)
                    {
                        MyDriver.Avatars[i].Animator.SetBool("Walk", false);
                    }

                }


                // Only the current avatar's Animator gets FrontIsLeft.
                MyDriver.MyAnimator.SetBool("FrontIsLeft", isWindRight);

            }
            else if (goLeft)
            {
                playFootStep();
                // The same pre-step test, against limitMinX, when walking left.
                if (MyDriver.MyTransform.position.x - moveSpeed * Time.deltaTime >= limitMinX)
                {
                    MyDriver.MyTransform.localScale = new Vector3(-1, 1, 1);


                    MyDriver.MyTransform.Translate(-moveSpeed * Time.deltaTime, 0, 0);

                    for (int i = 0; i < MyDriver.Avatars.Length; i++)
                    {
                        MyDriver.Avatars[i].Animator.SetBool("Walk", true);
                    }

                }
                else
                {
                    for (int i = 0; i < MyDriver.Avatars.Length; i++)
                    {
                        MyDriver.Avatars[i].Animator.SetBool("Walk", false);
                    }
                }


            }
            else
            {
                endFootStep();

                for (int i = 0; i < MyDriver.Avatars.Length; i++)
                {
                    MyDriver.Avatars[i].Animator.SetBool("Walk", false);
                }
            }

            if (isAutoMove)
            {
                playFootStep();
                // The walk ends within 0.2 units of the target, and the callback is cleared after
                // it runs so it fires once.
                if (Mathf.Abs(MyDriver.MyTransform.position.x - targetAutoWalk) < 0.2f)
                {
                    endFootStep();
                    isAutoMove = false;
                    goRight = false;
                    goLeft = false;
                    end_MoveToPos?.Invoke();
                    end_MoveToPos = null;
                }

            }

        }

    }

    /// <summary>
    /// Sets goRight when x is greater than the current x and goLeft otherwise; Update then walks
    /// until the character is within 0.2 units of x.
    /// </summary>
    public void MoveToPos(float x, Action end)
    {
        end_MoveToPos = end;
        targetAutoWalk = x;
        goRight = false;
        goLeft = false;
        if (x > MyDriver.MyTransform.position.x)
        {
            goRight = true;
        }
        else
        {
            goLeft = true;
        }
        isAutoMove = true;
    }

    /// <summary>
    /// Stops without calling the end callback, which stays stored until a later MoveToPos replaces
    /// it.
    /// </summary>
    public void StopMoveToPos()
    {
        isAutoMove = false;
        goRight = false;
        goLeft = false;
    }

}
