/*
 * Turns a camera toward a Player-tagged collider while it stays inside this object's 2D trigger,
 * and sets a light animation active meanwhile. Otherwise it eases the camera back to a reference
 * rotation.
 */
using UnityEngine;

public class CCam : MonoBehaviour
{
    [SerializeField]
    private Transform _cam;
    [SerializeField]
    private Transform _fake;
    [SerializeField]
    private Transform _org;
    [SerializeField]
    private Animator _light;
    [SerializeField]
    private Vector3 _offset;

    private bool isLook;
    private Transform _target;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            isLook = true;
            _target = collision.transform;
            _light.SetBool("Active", true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            _light.SetBool("Active", false);
            isLook = false;
            _target = null;
        }
    }

    private void Update()
    {
        if (_target)
        {
            // The helper transform _fake computes the look rotation. _cam moves a Time.deltaTime *
            // 3 fraction of the way toward its local rotation each frame, so the turn slows as it
            // nears the goal.
            _fake.LookAt(_target.position + _offset);
            _cam.localRotation = Quaternion.Lerp(_cam.localRotation, _fake.localRotation, Time.deltaTime * 3);
        }
        else
        {
            _cam.localRotation = Quaternion.Lerp(_cam.localRotation, _org.localRotation, Time.deltaTime * 3);
        }
    }

}
