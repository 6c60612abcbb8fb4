/*
 * Runs a 4.5-second sky change. StartCycle scatters the clouds, gives each a random speed and
 * triggers the sky animation. Update moves the clouds while cycling, then EndCycle stops them and
 * calls the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class Story_Sky : MonoBehaviour
{
    public List<Transform> Clouds;
    /// <summary>
    /// Rebuilt each cycle, with one speed per entry of Clouds in the same order.
    /// </summary>
    public List<float> CloudSpeeds;
    public Vector2 LimitX;
    public Vector2 LimitY;
    public Vector2 Speeds;
    public Animator SkyAnimator;
    bool isCycling;
    System.Action _end;

    public void StartCycle(System.Action end)
    {
        isCycling = true;
        CloudSpeeds = new List<float>();
        for (int i = 0; i < Clouds.Count; i++)
        {
            Clouds[i].localPosition = new Vector3(Random.Range(LimitX.x, LimitX.y), Random.Range(LimitY.x, LimitY.y), Clouds[i].localPosition.z);
            CloudSpeeds.Add(Random.Range(Speeds.x, Speeds.y));
        }
        _end = end;
        SkyAnimator.SetTrigger("Change");
        Invoke("EndCycle", 4.5f);
    }

    void Update()
    {
        if (isCycling)
        {
            for (int i = 0; i < Clouds.Count; i++)
            {
                // Translate moves along the cloud's own x axis, while the limits are checked
                // against localPosition.
                Clouds[i].Translate(CloudSpeeds[i] * Time.deltaTime, 0, 0);
                if (Clouds[i].localPosition.x > LimitX.y || Clouds[i].localPosition.x < LimitX.x)
                {
                    // A cloud past either x limit restarts at LimitX.x with a new random height
                    // and speed.
                    Clouds[i].localPosition = new Vector3(LimitX.x, Random.Range(LimitY.x, LimitY.y), Clouds[i].localPosition.z);
                    CloudSpeeds[i] = Random.Range(Speeds.x, Speeds.y);
                }
            }
        }
    }

    private void EndCycle()
    {
        CloudSpeeds = new List<float>();
        isCycling = false;
        _end?.Invoke();
    }
}
