/*
 * Each time the object is enabled, its z rotation is reset to zero and turned to 178 degrees over
 * 0.2 seconds with a quadratic ease-in.
 */
using System.Collections;
using UnityEngine;

public class CoinCircleRotator : MonoBehaviour
{
    private void OnEnable()
    {
        transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        
        StartCoroutine(ChangeObjectRotation(178f, 0.2f));
    }
    
    public IEnumerator ChangeObjectRotation(float targetZ, float duration)
    {
        float elapsed_time = 0f;
        Vector3 rotEulers = transform.rotation.eulerAngles;
        float startRotZ = rotEulers.z;
        while (elapsed_time <= duration)
        {
            // Example: halfway through, EaseIn(0.5) = 0.25 gives 44.5 degrees. The loop ends once
            // elapsed time passes duration, so the final angle can fall short of 178.
            rotEulers.z = Mathf.Lerp(startRotZ, targetZ, EaseIn(elapsed_time / duration));
            transform.rotation = Quaternion.Euler(rotEulers);
            yield return null;
            elapsed_time += Time.deltaTime;
        }
    }
    
    public float EaseIn(float t)
    {
        return t * t;
    }
}
