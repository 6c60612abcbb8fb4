/*
 * Drives a full-screen fade. Show turns the black object on and sets the animator's Show flag, and
 * Hide clears that flag. The animator's end events, forwarded by BlackPageAnimatorHandler, run the
 * callback stored for each direction, and the end of Hide also switches the object off.
 */
using System;
using UnityEngine;

public class BlackPage : MonoBehaviour
{
    public Animator MyAnimator;
    public GameObject BlackObject;//main parrent object :)

    public int LoadCount = 0;

    private Action _showAnimation;
    private Action _hideAnimation;

    void Start()
    {
        LoadCount = 0;
    }

    public void Show(Action end, bool quick=false)
    {
        LoadCount++;
        BlackObject.SetActive(true);
        MyAnimator.SetBool("Show", true);
        _showAnimation = end;
    }

    public void Hide(Action end)
    {
        MyAnimator.SetBool("Show", false);        
        _hideAnimation = end;
    }

    public bool IsBlack
    {
        // Reads the animator flag, so this is true as soon as Show is called, before the fade has
        // finished.
        get { return MyAnimator.GetBool("Show"); }            
    }

    //call in animations
    public void OnAnimationShowEnd()
    {
        if (_showAnimation != null)
        {
            _showAnimation();
        }
    }

    //call in animations
    public void OnAnimationHideEnd()
    {
        if (_hideAnimation != null)
            _hideAnimation();

        BlackObject.SetActive(false);
    }
}
