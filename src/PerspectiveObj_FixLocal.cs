/*
 * Same clamped parallax as the world version, but reads and writes this object's local x while
 * measuring the target in world x.
 */
using UnityEngine;

public class PerspectiveObj_FixLocal : MonoBehaviour
{
    public Transform Target;
    public Transform MyTransform;
    public float Ratio;
    public float MaxX;
    public float MinX;

    private float lastX;
    private float startX;
    private float temp1, temp2;
    private void Start()
    {
        startX = MyTransform.localPosition.x;
        SetPos();
    }

    private void SetPos()
    {
        temp1 = startX - Target.position.x;
        Vector3 pos = MyTransform.localPosition;
        // Only x changes; local y and z keep the values just read.
        pos.x = getLimited(startX + temp1 * Ratio);
        MyTransform.localPosition = pos;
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
