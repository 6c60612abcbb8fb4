/*
 * Shows one passer-by at a time, chosen at random, and walks it along local x between Left and
 * Right, then picks the next one, in an endless loop. Start calls makePasser. makePasser picks an
 * index, activates only that object, picks a random direction and hands off to _lerp. _lerp places
 * the passer at the start, computes the walk duration and sets the facing. Update then moves the
 * passer each frame and calls makePasser again when the walk finishes.
 */
using UnityEngine;

public class Story_Passers : MonoBehaviour
{
    [System.Serializable]
    public class Passer
    {
        public GameObject _gameObject;
        public Transform _trasnform;
        public float _walkSpeed = 1;
        public float NormalRight = 0.1f;
    }

    public float Right;
    public float Left;

    public GameObject[] Passerssss;

    public Passer[] Passers;

    int currentPasser;

    /// <summary>
    /// Editor context-menu helper that rebuilds Passers from Passerssss, overwriting any inspector
    /// values with speed 4 and scale 1.
    /// </summary>
    [ContextMenu("SetPasser")]
    void SetPasser()
    {
        Passers = new Passer[Passerssss.Length];
        for (int i = 0; i < Passers.Length; i++)
        {
            Passers[i] = new Passer();
            Passers[i]._gameObject = Passerssss[i];
            Passers[i]._trasnform = Passerssss[i].transform;
            Passers[i]._walkSpeed = 4;
            Passers[i].NormalRight = 1;
        }
    }

    void Start()
    {
        makePasser();
    }

    void makePasser()
    {
        // currentPasser starts at 0, so the first pick retries until it differs from index 0.
        int cur = currentPasser;
        currentPasser = Random.Range(0, Passers.Length);

        int tries = 0;

        // With a single passer every pick equals the previous one, so the 50-try cap ends the loop
        // and the same passer walks again.
        while (cur == currentPasser)
        {
            currentPasser = Random.Range(0, Passers.Length);
            tries ++;

            if (tries > 50)
            {
                break;
            }
        }

        for (int i = 0; i < Passers.Length; i++)
        {
            if (i == currentPasser)
            {
                Passers[i]._gameObject.SetActive(true);
            }
            else
            {
                Passers[i]._gameObject.SetActive(false);
            }
        }

        float start;
        float end;

        if (Random.value > .5f)
        {
            start = Right;
            end = Left;
        }
        else
        {
            start = Left;
            end = Right;
        }
        _lerp(start, end, Passers[currentPasser]._walkSpeed);
    }

    void _lerp(float start, float end, float speed)
    {
        lerpT = 0;
        Passers[currentPasser]._trasnform.localPosition = new Vector3(start, 0, 0);
        lerpStart = start;
        lerpEnd = end;
        // lerpD is the walk duration in seconds, distance divided by speed; for example, Left -10,
        // Right 10 and speed 4 give 20 / 4 = 5 seconds.
        lerpD = Mathf.Abs(start - end) / speed;

        float scale = Passers[currentPasser].NormalRight;

        // A negative x scale mirrors the passer to face left; NormalRight is the scale used when
        // facing right.
        if (end > start)
        {
            Passers[currentPasser]._trasnform.localScale = new Vector3(scale, scale, scale);
        }
        else
        {
            Passers[currentPasser]._trasnform.localScale = new Vector3(-scale, scale, scale);
        }

        isLerp = true;
    }

    float lerpStart;
    float lerpEnd;
    float lerpT;
    float lerpD;
    float lerpF;
    bool isLerp;
    Vector3 lerpPosTemp;

    void Update()
    {
        if (isLerp && currentPasser < Passers.Length)
        {
            lerpT += Time.deltaTime;
            lerpF = lerpT / lerpD;
            // The last frame usually overshoots, so x is snapped exactly to lerpEnd before the
            // next passer is started.
            if (lerpF >= 1)
            {
                lerpPosTemp = Passers[currentPasser]._trasnform.localPosition;
                lerpPosTemp.x = lerpEnd;
                Passers[currentPasser]._trasnform.localPosition = lerpPosTemp;
                isLerp = false;
                makePasser();
            }
            else
            {
                lerpPosTemp = Passers[currentPasser]._trasnform.localPosition;
                // Only x is interpolated; y and z stay at the 0 that _lerp set.
                lerpPosTemp.x = Mathf.Lerp(lerpStart, lerpEnd, lerpF);
                Passers[currentPasser]._trasnform.localPosition = lerpPosTemp;
            }
        }
    }
}
