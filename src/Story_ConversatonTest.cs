/*
 * Plays the serialized test conversation through ConversationSystem half a second after Start.
 */
using Conversation;
using UnityEngine;

public class Story_ConversatonTest : MonoBehaviour
{
    [SerializeField]
    ConversationData testConversation;


    void Start()
    {
        Invoke(nameof(playTest), 0.5f);
    }

    void playTest()
    {
        ConversationSystem.Instance.PlayConversation(testConversation);
    }
}
