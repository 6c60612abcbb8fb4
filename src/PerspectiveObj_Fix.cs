/*
 * Sets this object's world x from how far the target is from its starting x, scaled by Ratio and
 * clamped to MinX..MaxX.
 */
using UnityEngine;

public class PerspectiveObj_Fix : MonoBehaviour
{
    public Transform Target;
    public Transform MyTransform;
    public float Ratio;
    public float MaxX;
    public float MinX;

    private float lastX;
    private float startX;
    private float temp1, temp2;

    /// <summary>
    /// Editor helper that binds this transform and sets bounds 10 units either side of its current
    /// x.
    /// </summary>
    [ContextMenu("SetPosFromEditor")]
    private void SetPosFromEditor()
    {
        MyTransform = transform;
        MaxX = transform.position.x + 10;
        MinX = transform.position.x - 10;
    }
    private void Start()
    {
        startX = MyTransform.position.x;
        SetPos();
    }

    private void SetPos()
    {
        temp1 = startX - Target.position.x;
        Vector3 pos = MyTransform.position;
        // Example: startX 5, target x 3 and Ratio 0.5 give an offset of 2 and a new x of 6, which
        // is then clamped.
        pos.x = getLimited(startX + temp1 * Ratio);
        MyTransform.position = pos;
    }

    void LateUpdate()
    {
        temp2 = lastX - Target.position.x;
        if (Mathf.Abs(temp2) > 0.005f)
        {
            SetPos();
        }
    }

    private float getLimited(float input)
    {
        return Mathf.Clamp(input, MinX, MaxX);
    }
}
