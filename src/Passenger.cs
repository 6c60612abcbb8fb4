/*
 * A pooled passenger that picks its walking direction from its spawn side and walks until it is
 * more than 40 units from x 0, then returns to PassengerPool. The first time the player touches it
 * after each spawn, it may play a random dialogue clip other than the one it played last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Passenger : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] myDialogues;
    [SerializeField] private int dialogueChance;
    [SerializeField] private float speed;
    [SerializeField] private SkeletonMecanim skeleton;
    [SerializeField] private GameObject[] allSpineMecanims;
    private int currentSpineMecanimIndex;
    private bool shouldMoveRight;
    private AudioClip lastClip;
    private bool hasSaidDialogue;

    private void OnEnable()
    {
        StartCoroutine(CheckForDirection());
    }
    private void Update()
    {
        if(transform.position.x < -40f || transform.position.x > 40f)
        {
            gameObject.SetActive(false);
            PassengerPool.instance.ReturnObjToPool(gameObject);
        }

        if (shouldMoveRight)
        {
            transform.position += Vector3.right * speed * Time.deltaTime;
        }
        else
        {
            transform.position += -Vector3.right * speed * Time.deltaTime;
        }
    }

    IEnumerator CheckForDirection()
    {
        // The wait is needed because PassengerPool.GetObjFromPool activates the object before
        // setting its position, so reading x in OnEnable would see the old place.
        yield return new WaitForSeconds(0.1f);
        if(transform.position.x < 0)
        {
            shouldMoveRight = true;
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            shouldMoveRight = false;
            // A negative x scale mirrors the passenger so it faces left.
            transform.localScale = new Vector3(-1, 1 , 1);
        }
        // Reset here so a reused passenger can speak again.
        hasSaidDialogue = false;
    }

    public void ActivateSpineMecanim(int index)
    {
        // currentSpineMecanimIndex starts at 0, so the first call hides variant 0 before showing
        // the chosen one.
        allSpineMecanims[currentSpineMecanimIndex].SetActive(false);
        currentSpineMecanimIndex = index;
        allSpineMecanims[currentSpineMecanimIndex].SetActive(true);
    }

    public void SetSkeletonDataAsset(SkeletonDataAsset data)
    {
        skeleton.skeletonDataAsset = data;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            if (!hasSaidDialogue)
            {
                PlayDialogueClip();
                hasSaidDialogue = true;
            }
        }
    }

    private void PlayDialogueClip()
    {
        // dialogueChance works as a percentage. Random.Range(0,100) yields 0 to 99, so a value of
        // 30 plays a clip 30 times in 100.
        if(Random.Range(0,100) < dialogueChance)
        {
            int randomIndex = Random.Range(0, myDialogues.Length);
            if(lastClip != null)
            {
                // Re-rolls so the same clip does not play twice in a row; when every clip is the
                // last one, repeats are allowed.
                while (System.Array.Exists(myDialogues, c => c != lastClip) && myDialogues[randomIndex] == lastClip)
                {
                    randomIndex = Random.Range(0, myDialogues.Length);
                }
            }
            audioSource.PlayOneShot(myDialogues[randomIndex]);
            lastClip = myDialogues[randomIndex];
            Debug.Log("Played" + lastClip.name);
        }
    }
}
