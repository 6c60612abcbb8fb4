/*
 * Plays a random voice line for a dialogue type from the first entry that matches it. The entry's
 * percentage chance decides whether it plays. If another clip is already playing, the line is
 * skipped unless the entry is marked force. The previous clip is not played twice in a row.
 */
using System;
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    [SerializeField] AudioSource audioSource;
    [SerializeField] DialogueAudio[] dialouges;

    AudioClip lastClip;

    public void PlayDialogue(AudioDialogueType dialogueType)
    {
        for (int i = 0; i < dialouges.Length; i++)
        {
            if (dialouges[i].dialogueType == dialogueType)
            {
                // The roll is 0 to 99 and the line plays only when it is below dialogueChance. So
                // 100 always plays, 0 never plays, and 30 plays about 30% of the time.
                int chance = UnityEngine.Random.Range(0, 100);
                if (chance >= dialouges[i].dialogueChance)
                {
                    break;//شانس پخش نشدن
                }

                if (audioSource.isPlaying)
                {
                    if (!dialouges[i].force)
                    {
                        break;
                    }
                    else
                    {
                        // A forced line cuts off whatever is playing, so it is always heard.
                        audioSource.Stop();
                    }
                }
                int clipIndex = UnityEngine.Random.Range(0, dialouges[i].dialogueClips.Length);
                if (lastClip != null)
                {
                    // Re-rolls to avoid playing the previous clip twice in a row. An entry whose
                    // every clip is the previous one repeats.
                    while (System.Array.Exists(dialouges[i].dialogueClips, c => c != lastClip) && dialouges[i].dialogueClips[clipIndex] == lastClip)
                    {
                        clipIndex = UnityEngine.Random.Range(0, dialouges[i].dialogueClips.Length);
                    }
                }

                audioSource.PlayOneShot(dialouges[i].dialogueClips[clipIndex]);
                // Stored for every type together, so a clip is not repeated straight after itself
                // even when it belongs to another entry.
                lastClip = dialouges[i].dialogueClips[clipIndex];
                Debug.Log("Played" + lastClip.name);
                return;
            }
        }
    }

    [Serializable]
    public class DialogueAudio
    {
        public AudioDialogueType dialogueType;
        public AudioClip[] dialogueClips;
        /// <summary>
        /// Percentage from 0 to 100 that this dialogue plays when asked.
        /// </summary>
        public int dialogueChance;
        public bool force;
    }
}
