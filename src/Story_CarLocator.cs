/*
 * Moves an arrow on the canvas each frame to point toward a car. setPosOfIcon maps the car's
 * viewport position to coordinates centred on the canvas. It sets the animator's Hide flag from
 * whether that point falls outside the horizontal edges, clamps the arrow inside them, and pins it
 * to a side when the car is behind the camera.
 */
using UnityEngine;

public class Story_CarLocator : MonoBehaviour
{
    public RectTransform Arrow;
    public Transform Car;

    public Canvas _canvas;
    public RectTransform _canvasRect;

    public Camera _cam;

    public Animator _animator;

    public float y = 100;
    void Update()
    {
        if (Car != null)
        {
            setPosOfIcon(ref Arrow, _cam, _canvasRect, Car.position);
        }
    }


    void setPosOfIcon(ref RectTransform icon, Camera MyCam, RectTransform CanvasRect, Vector3 target)
    {
        var viewportPoint = MyCam.WorldToViewportPoint(target);
        // Viewport coordinates run from 0 to 1; the canvas point is centred, so on a 1080-wide
        // canvas a viewport x of 0.75 gives 0.75*1080 - 540 = 270.
        var proportionalPoint = new Vector2(viewportPoint.x * CanvasRect.sizeDelta.x - (CanvasRect.sizeDelta.x * 0.5f), viewportPoint.y * CanvasRect.sizeDelta.y - (CanvasRect.sizeDelta.y * 0.5f));
        var halfIcon_x = icon.sizeDelta.x / 2f;
        var halfIcon_y = icon.sizeDelta.y / 2f;
        // Hide is false when the point leaves the usable width, which keeps half the icon inside
        // each edge, and true when the point is within it.
        if (proportionalPoint.x < -CanvasRect.sizeDelta.x / 2f + halfIcon_x || proportionalPoint.x > CanvasRect.sizeDelta.x / 2f - halfIcon_x)
        {
            _animator.SetBool("Hide", false);
        }
        else
        {
            _animator.SetBool("Hide", true);
        }
        proportionalPoint.x = Mathf.Clamp(proportionalPoint.x, -CanvasRect.sizeDelta.x / 2f + halfIcon_x, CanvasRect.sizeDelta.x / 2f - halfIcon_x);

        // The angle about the up axis exceeds 90 degrees when the car is behind the camera; a
        // positive angle pins the arrow left, a negative one right.
        var angle = Vector3.SignedAngle(target - MyCam.transform.position, MyCam.transform.forward, Vector3.up);

        if (Mathf.Abs(angle) > 90f)
        {
            proportionalPoint.y = -CanvasRect.sizeDelta.y / 2f + halfIcon_y;
            if (angle > 0f)
            {
                proportionalPoint.x = -CanvasRect.sizeDelta.x / 2f + halfIcon_x;
            }
            else
            {
                proportionalPoint.x = CanvasRect.sizeDelta.x / 2f - halfIcon_x;
            }
        }
        // The height always comes from the y field.
        proportionalPoint.y = y;

        icon.anchoredPosition = proportionalPoint;
    }

    public Vector3 worldToUISpace(Canvas parentCanvas, Vector3 worldPos)
    {
        //Convert the world for screen point so that it can be used with ScreenPointToLocalPointInRectangle function
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        Vector2 movePos;

        //Convert the screenpoint to ui rectangle local point
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, screenPos, parentCanvas.worldCamera, out movePos);
        //Convert the local point to world point
        return parentCanvas.transform.TransformPoint(movePos);
    }
}
