/*
 * Shows the current checkpoint's task text and refreshes whenever StoryData reports a reached
 * checkpoint. Refresh only stores the new text and fires the animator's Dance trigger. ChangeText,
 * called separately, writes the stored text to the label and hides the gradient object when the
 * text is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class Story_TaskBoard : MonoBehaviour
{
    public GameObject _gradiantObj;
    public Animator _baseAnimator;
    public Text _taskText;

    string nextText;
    private void Start()
    {
        StoryData.Instance.OnReachCheckPoint += StoryData_OnReachCheckPoint;
        Refresh();
    }
    private void OnDestroy()
    {
        StoryData.Instance.OnReachCheckPoint -= StoryData_OnReachCheckPoint;
    }
    private void StoryData_OnReachCheckPoint(int arg1, int arg2)
    {
        Refresh();
    }

    private void Refresh()
    {
        // An unchanged task neither restarts the animation nor changes the stored text.
        if (nextText == StoryData.Instance.Episodes[StoryData.Instance.CurrentEpisode].CheckPoints[StoryData.Instance.CurrentCheckPoint].InGameTask)
        {
            return;
        }      

        nextText = StoryData.Instance.Episodes[StoryData.Instance.CurrentEpisode].CheckPoints[StoryData.Instance.CurrentCheckPoint].InGameTask;
        _baseAnimator.SetTrigger("Dance");
    }

    public void ChangeText()
    {
        if (string.IsNullOrEmpty(nextText))
        {
            _gradiantObj.SetActive(false);
        }
        else
        {       
            _gradiantObj.SetActive(true);
        }        
        _taskText.text = nextText;
     
    }
}
