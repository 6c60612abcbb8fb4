/*
 * Sits on the animated object so that its animation events can reach the BlackPage, and forwards
 * each end event to it.
 */
using UnityEngine;

public class BlackPageAnimatorHandler : MonoBehaviour
{
    public BlackPage BlackParent;

    public void OnShowAnimationEnd()
    {
        BlackParent.OnAnimationShowEnd();
    }

    public void OnHideAnimationEnd()
    {
        BlackParent.OnAnimationHideEnd();
    }

}
