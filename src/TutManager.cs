using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs a market mini-game's tutorial: Texts[i] tells the player what step i asks. The tutorial
/// runs in the scene named sceneName while PlayerPrefs holds 0 under that name; the last step
/// sets it to 1.
/// </summary>
public class TutManager : MonoBehaviour
{
    private static TutManager _refrence;
    public static TutManager instance { get { return _refrence; } }

    public string sceneName;
    public GameObject TextPanel;
    public Text TutText;
    public string[] Texts;

    int _doneStep = -1;

    void Awake()
    {
        _refrence = this;
    }

    void Start()
    {
        ShowNextText();
    }

    /// <summary>
    /// Steps may be reported again or out of order; the furthest one done counts.
    /// </summary>
    public void TutIsDone(int step)
    {
        if (step > _doneStep)
            _doneStep = step;

        if (_doneStep >= Texts.Length - 1)
            PlayerPrefs.SetInt(sceneName, 1);
    }

    /// <summary>
    /// Shows the text of the step after the furthest one done, or hides the panel when the
    /// tutorial is not running.
    /// </summary>
    public void ShowNextText()
    {
        int next = _doneStep + 1;
        bool show = SceneManager.GetActiveScene().name == sceneName && PlayerPrefs.GetInt(sceneName, 0) == 0 && next < Texts.Length;
        TextPanel.SetActive(show);
        if (show)
            TutText.text = Texts[next];
    }
}
