/*
 * Models a repairable machine that breaks when it leaves the camera's view and is fixed through a
 * RepairMan. Leaving view registers a broken engine with the RepairMan. Coming back into view
 * shows the engine's indicator and unregisters it. The static totalBrokenEngines is shared by
 * every engine. Meter and Pipe check it against the cap and update it and needRepair around the
 * base calls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Engine : MonoBehaviour
{
    [Header("Engine Properties")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] protected GameObject errorSprite;
    [SerializeField] private Transform fillBarPos;
    [SerializeField] protected RepairItemType neededRepairType;
    [SerializeField] protected RepairMan repairMan;
    [SerializeField] protected GameObject engineIndicator;
    [SerializeField] private bool shouldBeFirstBrokenForTut;

    /// <summary>
    /// The subclass GetBroken overrides check the shared static count against this cap. With 3, a
    /// fourth break is ignored until one engine is repaired.
    /// </summary>
    protected int maxTotalBrokenEngines = 3;
    protected bool needRepair;
    public static int totalBrokenEngines;

    public bool NeedRepair => needRepair;

    protected void Awake()
    {
        // The static count is reset in every engine's Awake, clearing the value left over from a
        // previous scene before any Start breaks the tutorial's engine.
        totalBrokenEngines = 0;
    }

    protected void Start()
    {
        // The inspector-flagged engine breaks at start only in the tutorial scene, and only while
        // that scene's PlayerPrefs key is still 0.
        if (SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0 && shouldBeFirstBrokenForTut)
        {
            GetBroken();
        }
    }
    protected void OnBecameInvisible()
    {
        if (repairMan != null && needRepair)
        {
            repairMan.AddBrokenEngine(this);           
        }

        // While the tutorial is unfinished, engines going off screen do not break on their own.
        if(SceneManager.GetActiveScene().name == TutManager.instance.sceneName && PlayerPrefs.GetInt(TutManager.instance.sceneName, 0) == 0)
        {
            return;
        }

        if (needRepair) return;
        GetBroken();        
    }

    protected virtual void OnBecameVisible()
    {
        if (needRepair)
        {
            engineIndicator.SetActive(true);
            repairMan.RemoveBrokenEngine(this);
        }
    }
    public virtual void GetRepaired()
    {
        engineIndicator.SetActive(false);
        repairMan.RemoveBrokenEngine(this);
        repairMan.PlayDialogue(AudioDialogueType.placeRemoved);
    }
    /// <summary>
    /// Subclasses call this only once their cap check lets the break happen.
    /// </summary>
    public virtual void GetBroken()
    {
        if (repairMan != null)
        {
            repairMan.AddBrokenEngine(this);
            repairMan.PlayDialogue(AudioDialogueType.placeAdded);
        }
    }
    public virtual void ProcessRepairing()
    {

    }
    public virtual void ActivateErrorSprite()
    {
        // The active check keeps a second call from starting another coroutine while the sprite is
        // shown. The sprite hides after one second.
        if (!errorSprite.activeSelf)
        {
            errorSprite.SetActive(true);
            StartCoroutine(DeactivateErrorSprite());
        }
    }
    private IEnumerator DeactivateErrorSprite()
    {
        yield return new WaitForSeconds(1f);
        errorSprite.SetActive(false);
    }
    public Vector3 GetFillBarPos()
    {
        return fillBarPos.position;
    }
    public RepairItemType GetNeededRepairType()
    {
        return neededRepairType;
    }
    public AudioSource GetEngineAudioSource()
    {
        return audioSource;
    }
}
