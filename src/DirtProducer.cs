/*
 * Represents one spot that can get dirty. When it leaves the camera view while clean, it may turn
 * dirty at random, within shared static limits on the total, per-type counts and streaks. When it
 * leaves view while dirty, it registers with Cleaner for the edge arrows. Cleaner calls the alpha
 * and error methods during a press and DisableDirt when cleaning ends, which blocks the spot from
 * dirtying again for 6 seconds. In TutManager's scene with its PlayerPrefs entry still 0, only
 * flagged spots dirty, at Start, and no random dirt appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class DirtProducer : MonoBehaviour
{
    //SHOULD NOT TOUCH
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private int dirtProducerType;
    [SerializeField] private Transform fillBarPos;
    [SerializeField] private GameObject myDirt;
    [SerializeField] private GameObject errorSprite;
    [SerializeField] private CleanItemType neededCleanType;
    [SerializeField] private float decreaseDirtAlphaSpeed = 0.23f;
    [SerializeField] private Cleaner cleaner;
    [SerializeField] private GameObject dirtIndicator;
    /// <summary>
    /// While any of these spots is dirty, this one does not dirty.
    /// </summary>
    [SerializeField] private DirtProducer[] myNeighbours;
    private SpriteRenderer myDirtSprite;
    private float dirtAlpha;
    /// <summary>
    /// The dirt sprite's starting alpha, lowered while cleaning and restored by ResetDirtAlpha.
    /// </summary>
    private float maxDirtAlpha = 0.6f;
    public static int dirtyPlacesAmountType1 = 0;
    public static int dirtyPlacesAmountType2 = 0;
    public static int totalDirtyPlaces = 0;
    private int maxTotalDirtyPlaces = 2;

    [SerializeField] bool shouldBeFirstPollutedForTut;

    public bool isDirty;
    public bool IsDirty { get { return isDirty; } }

    bool canBeDirty = true;

    public static int glassCleanDirtsInRow = 0;
    public static int mopDirtsInRow = 0;

    private void Awake()
    {
        // Every instance resets the static counters in Awake, before any Start dirties the
        // tutorial's spot; a spot enabled later would still wipe the live counts.
        dirtyPlacesAmountType1 = 0;
        dirtyPlacesAmountType2 = 0;
        glassCleanDirtsInRow = 0;
        mopDirtsInRow = 0;
        totalDirtyPlaces = 0;
    }

    private void Start()
    {
        myDirtSprite = myDirt.GetComponent<SpriteRenderer>();

        dirtAlpha = maxDirtAlpha;
        if(SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            if (shouldBeFirstPollutedForTut)
            {
                EnableDirt();
                // Raised by hand as GenerateDirt does, so DisableDirt's decrease is matched.
                if (dirtProducerType == 1)
                    dirtyPlacesAmountType1++;
                else if (dirtProducerType == 2)
                    dirtyPlacesAmountType2++;
            }
        }
    }

    private void OnBecameInvisible()
    {
        // A dirty spot going off screen is handed to Cleaner for the arrows and never rolls again.
        // OnBecameVisible takes it back off the list.
        if (isDirty)
        {
            if(cleaner != null)
            {
                cleaner.AddDirtProducer(this);
            }
            return;
        }

        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            return;
        }

        if (myNeighbours != null)
        {
            for (int i = 0; i < myNeighbours.Length; i++)
            {
                if (myNeighbours[i].IsDirty)
                {
                    return;
                }
            }
        }

        GenerateDirt();
    }

    private void OnBecameVisible()
    {
        if (isDirty)
        {
            dirtIndicator.SetActive(true);
            cleaner.RemoveDirtProducer(this);
        }
    }

    public void DisableDirt()
    {
        myDirt.SetActive(false);
        isDirty = false;
        cleaner.RemoveDirtProducer(this);
        cleaner.PlayDialogue(AudioDialogueType.placeRemoved);
        dirtIndicator.SetActive(false);

        if (dirtProducerType == 1)
        {
            dirtyPlacesAmountType1 -= 1;
        }
        else if(dirtProducerType == 2)
        {
            dirtyPlacesAmountType2 -= 1;
        }
        totalDirtyPlaces -= 1;

        StartCoroutine(ResetCanBeDirty());
    }

    private void GenerateDirt()
    {
        // Random.Range(0,3) gives 0, 1 or 2, so one roll in three returns here. A spot within 6 s
        // of being cleaned also returns.
        if(Random.Range(0,3) < 1 || !canBeDirty)
        {
            return;
        }
        // The cap of 2 counts every dirty spot, including ones that EnableDirt turns on outside
        // this method.
        if(totalDirtyPlaces >= maxTotalDirtyPlaces)
        {
            return;
        }

        // Types 1 and 2 each allow at most 2 dirty spots and share glassCleanDirtsInRow. Any other
        // type uses the mopDirtsInRow streak, and each branch resets the other streak. For
        // example, after two type 1 or 2 spots in a row the streak is 2, so no type 1 or 2 spot
        // dirties until another type does.
        if (dirtProducerType == 1)
        {
            if (dirtyPlacesAmountType1 <= 1 && glassCleanDirtsInRow < 2)
            {
                EnableDirt();
                dirtyPlacesAmountType1 += 1;
                glassCleanDirtsInRow++;
                mopDirtsInRow = 0;
            }
        }
        else if (dirtProducerType == 2)
        {
            if (dirtyPlacesAmountType2 <= 1 && glassCleanDirtsInRow < 2)
            {
                EnableDirt();
                dirtyPlacesAmountType2 += 1;
                glassCleanDirtsInRow++;
                mopDirtsInRow = 0;
            }
        } 
        else if (mopDirtsInRow < 2)
        {
            EnableDirt();
            mopDirtsInRow++;
            glassCleanDirtsInRow = 0;
        }
    }

    public void EnableDirt()
    {
        if (cleaner != null)
        {
            cleaner.AddDirtProducer(this);
            cleaner.PlayDialogue(AudioDialogueType.placeAdded);
        }
        totalDirtyPlaces += 1;
        myDirt.SetActive(true);
        isDirty = true;
        // ResetCanBeDirty sets this back to true 6 seconds after DisableDirt.
        canBeDirty = false;
    }

    //CALLED BY CLEAN BUTTON
    public void ReduceDirtAlpha()
    {
        // At 0.23 per second from 0.6, a one-second press lowers alpha to about 0.37 before Clean
        // ends it.
        dirtAlpha -= decreaseDirtAlphaSpeed * Time.deltaTime;
        myDirtSprite.color = new Color(1, 1, 1, dirtAlpha);
    }

    //CALLED BY CLEAN BUTTON
    public void ResetDirtAlpha()
    {
        dirtAlpha = maxDirtAlpha;
        myDirtSprite.color = new Color(1, 1, 1, dirtAlpha);
    }

    public void ActivateErrorSprite()
    {
        // Skipped while the error sprite is showing, so repeated wrong presses start no extra
        // coroutines. After 1 s the sprite hides and the alpha resets.
        if (!errorSprite.activeSelf)
        {
            errorSprite.SetActive(true);
            StartCoroutine(ResetDirt());
        }
    }

    IEnumerator ResetDirt()
    {
        yield return new WaitForSeconds(1f);
        errorSprite.SetActive(false);
        ResetDirtAlpha();
    }

    public Vector3 GetFillBarPos()
    {
        return fillBarPos.position;
    }

    public CleanItemType GetNeededCleanType()
    {
        return neededCleanType;
    }

    IEnumerator ResetCanBeDirty()
    {
        yield return new WaitForSeconds(6f);
        canBeDirty = true;
    }

    public AudioSource GetDirtAudioSource()
    {
        return audioSource;
    }
}
