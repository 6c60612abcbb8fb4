using System;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays a video clip full screen and calls back when it has played to its end (or was skipped).
/// </summary>
public class VideoPlayerSystem : MonoBehaviour
{
    private static VideoPlayerSystem _refrence;
    public static VideoPlayerSystem Instance
    {
        get
        {
            return _refrence;
        }
    }

    public GameObject MyGameObject;
    public VideoPlayer MyVideoPlayer;

    private Action _end;
    private bool _canSkip;

    void Awake()
    {
        _refrence = this;
        MyGameObject.SetActive(false);
    }

    /// <summary>
    /// With canSkip a tap ends the video early.
    /// </summary>
    public void PlayVideo(VideoClip clip, bool canSkip, Action end)
    {
        _end = end;
        _canSkip = canSkip;
        MyGameObject.SetActive(true);
        MyVideoPlayer.clip = clip;
        MyVideoPlayer.loopPointReached += _onVideoEnd;
        MyVideoPlayer.Play();
    }

    void Update()
    {
        if (_canSkip && _end != null && Input.GetMouseButtonDown(0))
        {
            _onVideoEnd(MyVideoPlayer);
        }
    }

    void _onVideoEnd(VideoPlayer source)
    {
        MyVideoPlayer.loopPointReached -= _onVideoEnd;
        MyVideoPlayer.Stop();
        MyGameObject.SetActive(false);

        Action end = _end;
        _end = null;
        if (end != null)
            end();
    }
}
