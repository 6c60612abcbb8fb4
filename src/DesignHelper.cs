/*
 * A context-menu helper that logs the rounded values of 6 × 1.042^i for i from 1 to 73; for
 * example, i = 1 gives 6.252, which logs 6.
 */
using UnityEngine;

public class DesignHelper : MonoBehaviour
{
    [ContextMenu("Make")]
    void Make()
    {
        for (int i = 1; i < 74; i++)
        {
            Debug.Log(Mathf.RoundToInt(6 * Mathf.Pow(1.042f, i)));
        }
    }
}
