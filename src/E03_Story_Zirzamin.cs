/*
 * Runs a scripted sequence when the additive story part initializes. It shows the pre-clip
 * objects, plays the start conversation and then the video, and swaps to the post-clip objects. It
 * then plays the end conversation, records the end event once, saves a checkpoint and loads the
 * next scene behind the black page.
 */
using UnityEngine;
using Conversation;
using UnityEngine.Video;
using GameEvents;

public class E03_Story_Zirzamin : StoryAdditive.AdditiveBase
{
    [SerializeField]
    private ConversationData _startCon, _endCon;
    [SerializeField]
    private VideoClip _clip;
    [SerializeField]
    private GameObject[] _beforeClipObjs, _afterClipObjs;
    [SerializeField]
    private string _endEvent;

    public override void Init()
    {
        base.Init();

        // Resets the layout to its pre-clip state first, so running Init again starts from the
        // same setup.
        for (int i = 0; i < _beforeClipObjs.Length; i++)
        {
            _beforeClipObjs[i].SetActive(true);
        }

        for (int i = 0; i < _afterClipObjs.Length; i++)
        {
            _afterClipObjs[i].SetActive(false);
        }

        ConversationSystem.Instance.PlayConversation(_startCon, (r) =>
        {
            VideoPlayerSystem.Instance.PlayVideo(_clip, false, () =>
            {
                for (int i = 0; i < _beforeClipObjs.Length; i++)
                {
                    _beforeClipObjs[i].SetActive(false);
                }

                for (int i = 0; i < _afterClipObjs.Length; i++)
                {
                    _afterClipObjs[i].SetActive(true);
                }
                ConversationSystem.Instance.PlayConversation(_endCon, (r2) =>
                {
                    if (!EventManager.Instance.IsExistEvent(_endEvent))
                    {
                        EventManager.Instance.AddEvent(_endEvent);
                    }
                    StoryData.Instance.ReachCheckPoint();
                    // The scene load happens only inside the black page's Show callback.
                    Core.Instance.BlackPageRefrence.Show(() =>
                    {
                        Scenes.LoadScene("E03_Story_Zendan");
                    });
                });
            });
        });
    }

}
