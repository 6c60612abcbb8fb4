/*
 * Screen-edge arrow pointing from the player's driver toward a marker. Each LateUpdate pins it to
 * the side of the screen the target lies on, rotates it toward the target and sizes it by
 * horizontal distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class Story_ItemArrow : MonoBehaviour
{
    [SerializeField]
    private GameObject _gameObject;

    [SerializeField]
    private Transform _transform;

    [SerializeField]
    private Transform _target;

    [SerializeField]
    private RectTransform _myRect;

    [SerializeField]
    private RectTransform _visualRect;

    [SerializeField]
    private float maxDistance;
    [SerializeField]
    private float maxPos;
    [SerializeField]
    private Image[] _images;

    [SerializeField]
    private Color NormalColor;
    [SerializeField]
    private Color GamePlayColor;
    public void Active(Transform target, bool isGamePlay)
    {
        _gameObject.SetActive(true);
        _target = target;
        if (isGamePlay)
            for (int i = 0; i < _images.Length; i++)
            {
                _images[i].color = GamePlayColor;
            }
        else
            for (int i = 0; i < _images.Length; i++)
            {
                _images[i].color = NormalColor;
            }

    }
    public void Deactive()
    {
        _gameObject.SetActive(false);
    }
    float angle;
    float scale;
    void LateUpdate()
    {
        if (_target != null)
        {
            Vector3 vec = Story_GamePlay.Instance.MyCharacter.MyDriver.MyTransform.position - _target.transform.position;

            // Angle in degrees from the left direction to the target-to-driver vector: 0 when the
            // target is level and to the right, 180 when level and to the left.
            angle = Vector2.SignedAngle(Vector2.left, vec);

            // A target to the right docks the arrow 56 units in from the right edge, otherwise 56
            // units in from the left; its y is kept.
            if (Story_GamePlay.Instance.MyCharacter.MyDriver.MyTransform.position.x < _target.transform.position.x)
            {
                _myRect.anchorMin = new Vector2(1, 0.5f);
                _myRect.anchorMax = _myRect.anchorMin;
                _myRect.anchoredPosition = new Vector2(-56, _myRect.anchoredPosition.y);

            }
            else
            {
                _myRect.anchorMin = new Vector2(0, 0.5f);
                _myRect.anchorMax = _myRect.anchorMin;
                _myRect.anchoredPosition = new Vector2(56, _myRect.anchoredPosition.y);
            }
            _transform.localEulerAngles = new Vector3(0, 0, angle);
            // Lerp clamps its factor, so scale is 4 beside the target and 2 at or beyond
            // maxDistance. With maxDistance 20 and a gap of 10, the scale is 3.
            scale = Mathf.Lerp(4, 2, Mathf.Abs(vec.x) / maxDistance);
            _visualRect.localScale = new Vector3(scale, scale, scale);
        }
    }
}
