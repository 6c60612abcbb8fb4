/*
 * Pool and singleton for the arrows. GetArrow hands out the first arrow not in use and records it,
 * ReleaseArrow hides an arrow and frees it, and SetVisibily hides or shows all of them at once
 * through the canvas group alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Story_ItemArrows : MonoBehaviour
{
    private static Story_ItemArrows _refrence;
    [SerializeField]
    private Transform _transform;

    [SerializeField]
    private Transform _player;

    [SerializeField]
    private List<Story_ItemArrow> _arrows;

    /// <summary>
    /// Created empty in Awake; an arrow is in use exactly while it is in this set.
    /// </summary>
    [SerializeField]
    private HashSet<Story_ItemArrow> _activeArrow;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    public static Story_ItemArrows Instance
    {
        get
        {
            return _refrence;
        }
    }
    private void Awake()
    {
        _refrence = this;
        _activeArrow = new HashSet<Story_ItemArrow>();
    }

    void LateUpdate()
    {
    }

    public void SetVisibily(bool active)
    {
        _canvasGroup.alpha = active ? 1 : 0;
    }

    /// <summary>
    /// Returns null when every arrow is in use.
    /// </summary>
    public Story_ItemArrow GetArrow()
    {
        for (int i = 0; i < _arrows.Count; i++)
        {
            if (!_activeArrow.Contains(_arrows[i]))
            {
                _activeArrow.Add(_arrows[i]);
                return _arrows[i];
            }
        }
        return null;
    }
    public void ReleaseArrow(Story_ItemArrow arrow)
    {
        arrow.Deactive();
        if (_activeArrow.Contains(arrow))
        {
            _activeArrow.Remove(arrow);
        }
    }
}
