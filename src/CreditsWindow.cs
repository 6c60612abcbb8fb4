/*
 * Scrolls a credits panel's content upward every frame while it is shown and pauses the scrolling
 * while the user drags it. OnEnable puts the content back at startY each time it is enabled.
 */
using UnityEngine;

public class CreditsWindow : MonoBehaviour
{
    public GameObject myGameObject;
    public RectTransform contentTransform;
    /// <summary>
    /// Y position that the content starts from and returns to after it passes endY.
    /// </summary>
    public float startY;
    public float endY;
    /// <summary>
    /// Scroll speed in anchored units per second. It is multiplied by Time.deltaTime, so the speed
    /// does not depend on frame rate.
    /// </summary>
    public float speed;

    bool isDragging;

    public void Activate()
    {
        myGameObject.SetActive(true);
    }

    void OnEnable()
    {
        contentTransform.anchoredPosition = new Vector2(0, startY);
    }

    public void Deactivate()
    {
        myGameObject.SetActive(false);
    }

    void Update()
    {
        // While a drag is in progress, the user's drag sets the position and the automatic scroll
        // does not move it.
        if (isDragging)
            return;

        Vector2 step = new Vector2(0, speed * Time.deltaTime);
        contentTransform.anchoredPosition += step;

        // The content wraps once it reaches or passes endY. For example, with startY -500, endY
        // 1500 and speed 100, the credits take 20 seconds to run through and then start again.
        if (contentTransform.anchoredPosition.y >= endY)
        {
            contentTransform.anchoredPosition = new Vector2(0, startY);
        }
    }

    public void DragStarted()
    {
        isDragging = true;
    }

    public void DragEnded()
    {
        isDragging = false;
    }
}
