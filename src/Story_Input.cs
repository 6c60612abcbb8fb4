/*
 * Turns arrow-key presses and releases, and the matching UI button calls, into movement calls on
 * the story character. These go through only while the controls are not hidden and the game
 * reports the character as free. Hide and Show set IsHide together with the animator's Hide flag,
 * and IsHide is what blocks input. OnTimeTravelBrokeClick freezes the character, plays a random
 * conversation from TimeTravelBrokeCons and unfreezes in the conversation's callback.
 */
using Conversation;
using UnityEngine;

public class Story_Input : MonoBehaviour
{
    public Animator ControlsAnimator;
    public bool IsHide;
    private bool canMove
    {
        get
        {
            return !IsHide && Story_GamePlay.Instance.CanMove;
        }
    }
    public void Hide()
    {
        IsHide = true;
        ControlsAnimator.SetBool("Hide", true);
    }
    public void Show()
    {
        IsHide = false;
        ControlsAnimator.SetBool("Hide", false);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnClickLeft_Down();
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            OnClickLeft_Up();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            OnClickRight_Down();

        }

        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            OnClickRight_Up();
        }
    }

    public void OnClickLeft_Down()
    {
        if (!canMove)
        {
            return;
        }
        Story_GamePlay.Instance.MyCharacter.OnClickLeft_Down();
    }

    public void OnClickLeft_Up()
    {
        // Releases are gated too, so a key released while hidden or frozen is not passed to the
        // character.
        if (!canMove)
        {
            return;
        }
        Story_GamePlay.Instance.MyCharacter.OnClickLeft_Up();
    }

    public void OnClickRight_Down()
    {
        if (!canMove)
        {
            return;
        }

        Story_GamePlay.Instance.MyCharacter.OnClickRight_Down();
    }

    public void OnClickRight_Up()
    {
        if (!canMove)
        {
            return;
        }

        Story_GamePlay.Instance.MyCharacter.OnClickRight_Up();
    }

    [SerializeField]
    private ConversationData[] TimeTravelBrokeCons;

    [SerializeField]
    private AudioSource _buttonSfx;
        
    public void OnTimeTravelBrokeClick()
    {
        if (!canMove) return;

        if(Story_GamePlay.Instance.CurrentChracterState == Story_GamePlay.CharacterState.Free)
        {
            _buttonSfx.Play();
            Story_GamePlay.Instance.FreezeCharacter();
            // Random.Range with int bounds excludes the maximum, so any index from 0 to Length - 1
            // can be picked.
            ConversationSystem.Instance.PlayConversation(TimeTravelBrokeCons[Random.Range(0, TimeTravelBrokeCons.Length)], (r) =>
            {
                Story_GamePlay.Instance.UnFreeze();
            });
        }
        }
    }
