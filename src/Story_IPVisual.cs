/*
 * Marker for one clickable point. It sits at the point's position, is tinted by its first job's
 * type and forwards clicks when allowed. While the point is off camera, it borrows an arrow from
 * Story_ItemArrows to point toward it. Deactive plays a closing animation, and the object is
 * hidden by the animation's end call or, failing that, by Update after two seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Story_IPVisual : MonoBehaviour
{

    public GameObject MyGameObject;
    public RectTransform MyRect;
    public Button Button;
    public InteractivePoint MyPoint;
    public Animator MyAnimator;
    private bool isOpen;
    public bool IsActive;
    private Story_ItemArrow _arrow;
    public Color NormalColor;
    public Color GamePlayColor;
    public Image[] Images;


    /// <summary>
    /// Needs at least one job on point, since Jobs[0] decides the minigame colour. Toggling the
    /// object off and on re-runs its enable-time setup before it is moved.
    /// </summary>
    public void Active(Vector3 pos, InteractivePoint point)
    {
        if (point.Jobs[0].Type == InteractivePoint.JobType.GoMarketGamePlay)
        {
            for (int i = 0; i < Images.Length; i++)
            {
                Images[i].color = GamePlayColor;
            }
        }
        else
        {
            for (int i = 0; i < Images.Length; i++)
            {
                Images[i].color = NormalColor;
            }
        }
        timer = 0;
        IsActive = true;
        MyGameObject.SetActive(false);
        MyGameObject.SetActive(true);
        MyRect.position = pos;
        MyPoint = point;
        MyPoint.Visual = this;
        isOpen = false;
        Button.interactable = !isOpen;
    }
    /// <summary>
    /// Seconds since Deactive, counted only while inactive.
    /// </summary>
    private float timer;
    public void Deactive()
    {
        timer = 0;
        IsActive = false;
        if (_arrow != null)
        {
            Story_ItemArrows.Instance.ReleaseArrow(_arrow);
            _arrow = null;
        }
        MyAnimator.SetTrigger("Deactive");
    }

    public void DeactivatingAnimationEnd()
    {

        MyGameObject.SetActive(false);
    }

    public void SetOpen(bool open)
    {
        isOpen = open;
        Button.interactable = !isOpen;
        MyAnimator.SetBool("Open", open);
    }
    private void Update()
    {
        if (!IsActive)
        {
            timer += Time.deltaTime;
            if (timer > 2)
            {
                DeactivatingAnimationEnd();
            }
            return;
        }
        // On camera the arrow goes back to the pool. Off camera one is requested, and if the pool
        // is empty the request repeats every frame.
        if (Story_GamePlay.Instance.MyCamera.IsInCamera(MyRect.position))
        {
            if (_arrow != null)
            {
                Story_ItemArrows.Instance.ReleaseArrow(_arrow);
                _arrow = null;
            }
            return;
        }
        if (_arrow == null)
        {
            _arrow = Story_ItemArrows.Instance.GetArrow();
            if (_arrow != null)
            {
                _arrow.Active(MyRect, MyPoint.Jobs[0].Type == InteractivePoint.JobType.GoMarketGamePlay);
                return;
            }
        }


    }

    /// <summary>
    /// Clicks count only while movement is allowed, the marker is not open and it is active.
    /// </summary>
    public void OnClick()
    {
        if (!Story_IPManager.Instance.CanClick())
            return;
        if (isOpen)
            return;
        if (!IsActive)
            return;
        MyPoint.OnClick();

    }
}
