/*
 * Keeps a player object hidden until PlayVideo shows it, sets the clip, subscribes to
 * loopPointReached and starts playback. When the clip reaches its end, the handler unsubscribes,
 * stops playback, hides the object and runs the callback passed to PlayVideo.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays a video clip full screen and calls back when it has played to its end.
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

    void Awake()
    {
        _refrence = this;
        MyGameObject.SetActive(false);
    }

    public void PlayVideo(VideoClip clip, bool canSkip, Action end)
    {
        _end = end;
        MyGameObject.SetActive(true);
        MyVideoPlayer.clip = clip;
        MyVideoPlayer.loopPointReached += _onVideoEnd;
        MyVideoPlayer.Play();
    }

    void _onVideoEnd(VideoPlayer source)
    {
        MyVideoPlayer.loopPointReached -= _onVideoEnd;
        MyVideoPlayer.Stop();
        MyGameObject.SetActive(false);

        // _end is cleared before the callback runs, so a callback that starts another video keeps
        // its new callback instead of having it wiped.
        Action end = _end;
        _end = null;
        if (end != null)
            end();
    }
}
