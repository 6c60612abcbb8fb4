/*
 * Toggles between two time states. Switch flips isBig, notifies OnChange listeners, sets the
 * Animator's Big flag and swaps which title and object groups are active. IsPast reports isBig, so
 * it is true after an odd number of switches.
 */
using UnityEngine;

public class TimeMask : MonoBehaviour
{
    public event System.Action<bool> OnChange;

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private GameObject _pastTitleObj, _futureTitleObj;
    [SerializeField]
    private GameObject _pastIOs, _futureIOs;
    [SerializeField]
    private AudioSource _oldSfX, _newSfx;

    public bool IsPast { get { return isBig; } }

    bool isBig = false;

    void Start()
    {
        refreshButton();
    }

    public void PlaySfx()
    {
        if (!isBig)
        {
            _oldSfX.Play();
        }
        else
        {
            _newSfx.Play();
        }
    }

    public void Switch()
    {
        isBig = !isBig;

        // Listeners receive the new state before the animation flag and the objects change.
        OnChange?.Invoke(isBig);
        Debug.Log("Start time: " + Time.time.ToString());
        if (isBig)
        {
            GoBig();
        }
        else
        {
            GoSmall();
        }

        refreshButton();
    }

    /// <summary>
    /// Only sets the animator flag; isBig and the objects are left unchanged.
    /// </summary>
    public void GoBig()
    {
        _animator.SetBool("Big", true);
    }

    public void GoSmall()
    {
        _animator.SetBool("Big", false);
    }

    private void refreshButton()
    {
        _pastTitleObj.SetActive(!isBig);
        _futureTitleObj.SetActive(isBig);

        _futureIOs.SetActive(!isBig);
        _pastIOs.SetActive(isBig);
    }
}
