/*
 * Moves a sprite character along x to a target at a randomized pace, driving the Animator's walk
 * state and flipping its facing by the sign of its x scale. MoveTo sets up a timed linear move,
 * and Update advances it each frame. When the move ends, the optional callback runs; Stop ends the
 * walk without running it.
 */
using UnityEngine;

public class Actor : MonoBehaviour
{
    [SerializeField]
    private Transform _transform;
    [SerializeField]
    private float _speed;
    [SerializeField]
    private Animator _animator;

    private float ratio = 1;

    private float lt, ld, lf;
    private Vector3 start;
    private Vector3 end;
    private bool isMoving;
    private System.Action _endAction;

    private void Awake()
    {
        // Uniform random size between 0.35 and 0.36. MoveTo reads the absolute x scale, so flips
        // keep this size.
        float a = Random.Range(0.35f, 0.36f);
        _transform.localScale = new Vector3(a, a, a);
    }

    public void MoveTo(float worldX, System.Action endAction = null)
    {
        ratio = Random.Range(0.8f, 1.5f);
        // The integer overload of Random.Range excludes its maximum, so the offset is -2, -1, 0 or
        // 1 units.
        worldX += Random.Range(-2, 2);
        _endAction = endAction;
        lt = 0;
        float x = Mathf.Abs(_transform.localScale.x);
        if (worldX > _transform.position.x)
        {
            _transform.localScale = new Vector3(x, x, x);
        }
        else
        {
            _transform.localScale = new Vector3(-x, x, x);
        }

        start = _transform.position;
        end = start;
        end.x = worldX;

        float temp = Vector3.Distance(start, end);
        // Duration in seconds: a distance of 6 at _speed 2 and ratio 1.5 gives 2 s. A zero
        // distance ends the move on the next frame.
        ld = temp / (_speed * ratio);
        _animator.SetFloat("Ratio", ratio);
        _animator.SetBool("Walk", true);

        isMoving = true;
    }

    public void Stop()
    {
        isMoving = false;
        _animator.SetBool("Walk", false);
    }

    private void Update()
    {
        if (isMoving)
        {
            lt += Time.deltaTime;
            lf = lt / ld;
            Vector3 setPos = _transform.position;
            if (lf >= 1)
            {
                setPos = end;
                isMoving = false;
                _animator.SetBool("Walk", false);

                // Runs after isMoving is cleared, so the callback can start a new MoveTo.
                _endAction?.Invoke();
            }
            else
            {
                setPos = Vector3.Lerp(start, end, lf);
            }
            _transform.position = setPos;
        }
    }
}
