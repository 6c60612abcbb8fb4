using UnityEngine;
using Conversation;
using GameEvents;

/// <summary>
/// Plays two conversations in sequence with the character frozen. After C01 ends, it sets the Sad
/// and Gun animator flags and waits one second. It then plays C02, records EndEvent once and
/// unfreezes.
/// </summary>
public class E02_C35 : MonoBehaviour
{
    public InteractivePoint Point;
    public ConversationData C01, C02;
    public Animator _gunAnimator;
    public Animator _yavarAnimator;
    public string EndEvent;
    public void OnPlay()
    {
        Story_GamePlay.Instance.FreezeCharacter();
        Point.enabled = false;
        ConversationSystem.Instance.PlayConversation(C01, (r) =>
        {
            _yavarAnimator.SetBool("Sad", true);
            _gunAnimator.SetBool("Gun", true);
            // Invoke calls playNext by its name string, so that method must keep its name.
            Invoke("playNext", 1);
        });
    }

    private void playNext()
    {
        ConversationSystem.Instance.PlayConversation(C02, (r2) =>
        {
            end();
        });
    }
    private void end()
    {
        if (!EventManager.Instance.IsExistEvent(EndEvent))
        {
            EventManager.Instance.AddEvent(EndEvent);
        }
        Story_GamePlay.Instance.UnFreeze();
    }
}
