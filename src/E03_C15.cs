/*
 * On entry, starts the Move animation and plays a conversation with the character frozen.
 * Afterwards it unfreezes, records the end event once, saves a checkpoint, marks the third episode
 * done and shows a message whose close returns to episode selection.
 */
using UnityEngine;
using Conversation;
using GameEvents;

public class E03_C15 : MonoBehaviour
{
    [SerializeField]
    ConversationData _data;
    [SerializeField]
    string _endEvent;
    [SerializeField]
    Animator _animator;

    public void OnEnter()
    {
        _animator.SetBool("Move", true);
        Story_GamePlay.Instance.FreezeCharacter();
        ConversationSystem.Instance.PlayConversation(_data, (r) =>
        {
            Story_GamePlay.Instance.UnFreeze();
            if (!EventManager.Instance.IsExistEvent(_endEvent))
            {
                EventManager.Instance.AddEvent(_endEvent);
            }
            StoryData.Instance.ReachCheckPoint();
            OnEnd();

        });
    }

    /// <summary>
    /// Public, so it can also be called directly, which skips the event and the checkpoint.
    /// </summary>
    public void OnEnd()
    {
        Episodes.Instance.GameEpisodes[2].IsDone = true;
        MessageBox.Instance.ShowMessage("!ﯼﺩﺮﮐ ﻡﻮﻤﺗ ﻭﺭ ﯼﺯﺎﺑ ﻥﺎﺘﺳﺍﺩ ﻦﯾﺮﻓﺁ", "", () =>
       {
           MainManager.Instance.GoToMenu_SelectEpisode();
       });
    }
}
