/*
 * Plays the splash audio, then replaces the splash with the scene named in NextScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScene : MonoBehaviour
{
    public AudioSource MyAudioSource;
    public string NextScene;

    public void PlayAudio()
    {
        MyAudioSource.Play();
    }

    public void OnEnd()
    {
        SceneManager.LoadScene(NextScene);
    }

}
