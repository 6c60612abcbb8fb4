/*
 * Parallax that shifts this transform along its own x by the target's x change times Ratio.
 */
using UnityEngine;

public class PerspectiveObj : MonoBehaviour
{
    public Transform Target;
    public Transform MyTransform;
    public float Ratio;
    private float lastX;
    private float temp;
    void Start()
    {
        lastX = Target.position.x;
    }

    void LateUpdate()
    {
        temp = lastX - Target.position.x;
        // Changes under 0.005 are not applied and lastX stays put, so small moves add up until
        // they pass it.
        if (Mathf.Abs(temp) > 0.005f)
        {
            MyTransform.Translate(temp * Ratio, 0, 0);
            lastX = Target.position.x;
        }
    }
}
