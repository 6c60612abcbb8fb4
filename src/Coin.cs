/*
 * Animates a pooled coin. After it is enabled, it follows circleTarget for 0.23 seconds, waits for
 * Delay, then makes one 0.12-second eased move to finalTarget. When it goes off screen, it returns
 * itself to CoinPool and resets its flags. CircleTarget must be set before the first Update after
 * enabling, because Update reads its position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
    [SerializeField]
    private float circleSpeed = 3f, speed;

    private bool shouldMoveInCircle = true;

    private Transform circleTarget;
    private Vector3 finalTarget;
    private float delay;

    private bool startedCoroutine;

    public Transform CircleTarget
    {
        set { circleTarget = value; }
    }

    public Vector3 FinalTarget
    {
        set { finalTarget = value; }
    }
    
    public float Delay
    {
        set { delay = value; }
    }

    private void OnEnable()
    {
        StartCoroutine(MoveUp());
    }

    
    void Update()
    {
        if (shouldMoveInCircle)
        {
            transform.position = Vector3.Lerp(transform.position, circleTarget.position, circleSpeed * Time.deltaTime);
        }
        else if (!startedCoroutine)
        {
            // The coroutine sets startedCoroutine in the part that runs synchronously inside
            // StartCoroutine, so Update starts the move only once.
            StartCoroutine(ChangeObjectPosition(finalTarget, 0.12f, true));
        }
    }
    
    IEnumerator MoveUp()
    {
        yield return new WaitForSeconds(0.23f);
        shouldMoveInCircle = false;
    }

    private void OnBecameInvisible()
    {
        CoinPool.instance.ReturnObjToPool(gameObject);
        // Resets the flags so the coin's next use from the pool begins with the circle phase
        // again.
        shouldMoveInCircle = true;
        startedCoroutine = false;
    }
    
    public IEnumerator ChangeObjectPosition(Vector3 targetPos, float duration, bool startedCo)
    {
        startedCoroutine = startedCo;
        yield return new WaitForSeconds(delay);
        float elapsed_time = 0f;
        Vector3 startPos = transform.position;
        // Example: at 0.06 of 0.12 seconds, t = 0.5 and EaseIn gives 0.25, so the coin has covered
        // a quarter of the way. The loop exits once elapsed time passes duration, so the last
        // frame may stop short of the target.
        while (elapsed_time <= duration)
        {
            transform.position = Vector3.Lerp(startPos, targetPos, EaseIn(elapsed_time / duration));
            yield return null;
            elapsed_time += Time.deltaTime;
        }
    }

    public static float EaseIn(float t)
    {
        return t * t;
    }
}
