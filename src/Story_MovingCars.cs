/*
 * Sends one randomly chosen background car at a time between the Left and Right x positions, in a
 * random direction. When the car arrives it is hidden, and the next pass starts after a random Min
 * to Max seconds. makePasser picks and places the car, _lerp sets up a timed move, and Update
 * advances it. The sound plays once per pass when the car comes within DistanceBeforeCameraPlay of
 * the driver.
 */
using UnityEngine;

public class Story_MovingCars : MonoBehaviour
{
    [System.Serializable]
    public class CityCar
    {
        public GameObject _gameObject;
        public Transform _trasnform;
        public float _walkSpeed = 1;
        public float NormalRight = 0.1f;
    }

    public float Right;
    public float Left;
    public float Min;
    public float Max;
    public AudioSource _sourceSfx;
    public float DistanceBeforeCameraPlay;


    private bool sfxPlayed;
    public GameObject[] Passerssss;

    /// <summary>
    /// Editor helper that rebuilds MovingCars from Passerssss with speed 4 and scale 1, replacing
    /// any earlier settings.
    /// </summary>
    [ContextMenu("SetPasser")]
    private void SetPasser()
    {

        MovingCars = new CityCar[Passerssss.Length];
        for (int i = 0; i < MovingCars.Length; i++)
        {
            MovingCars[i] = new CityCar();
            MovingCars[i]._gameObject = Passerssss[i];
            MovingCars[i]._trasnform = Passerssss[i].transform;
            MovingCars[i]._walkSpeed = 4;
            MovingCars[i].NormalRight = 1;
        }
    }
    public CityCar[] MovingCars;
    int currentPasser = 0;
    void Start()
    {
        makePasser();
    }
    void makePasser()
    {

        // Retries until a different car is chosen, giving up after 51 tries so that a single car
        // is reused. currentPasser starts at 0, so index 0 is also skipped on the first pick when
        // there are several cars.
        int lastPasser = currentPasser;
        currentPasser = UnityEngine.Random.Range(0, MovingCars.Length);
        int c = 0;
        while (lastPasser == currentPasser)
        {
            currentPasser = UnityEngine.Random.Range(0, MovingCars.Length);
            c++;
            if (c > 50)
                break;
        }
        sfxPlayed = false;
        for (int i = 0; i < MovingCars.Length; i++)
        {
            if (i == currentPasser)
            {
                MovingCars[i]._gameObject.SetActive(true);
            }
            else
            {
                MovingCars[i]._gameObject.SetActive(false);
            }
        }
        float start;
        float end;
        // About half the passes go from Right to Left and the rest from Left to Right.
        if (UnityEngine.Random.value > 0.5f)
        {
            start = Right;
            end = Left;
        }
        else
        {
            start = Left;
            end = Right;
        }
        _lerp(start, end, MovingCars[currentPasser]._walkSpeed);
    }

    void _lerp(float start, float end, float speed)
    {
        lerpT = 0;
        // Sets y and z to 0 as well.
        MovingCars[currentPasser]._trasnform.localPosition = new UnityEngine.Vector3(start, 0, 0);
        lerpStart = start;
        lerpEnd = end;
        // Duration in seconds from distance and speed: Left -10, Right 10 and speed 4 give 5
        // seconds. A speed of 0 makes the duration infinite, so the car never leaves its start.
        lerpD = Mathf.Abs(start - end) / speed;

        float xScale = MovingCars[currentPasser].NormalRight;

        // Moving toward larger x keeps NormalRight as the scale; otherwise x is mirrored negative.
        if (end > start)
        {
            MovingCars[currentPasser]._trasnform.localScale = new Vector3(xScale, xScale, xScale);
        }
        else
        {
            MovingCars[currentPasser]._trasnform.localScale = new Vector3(-xScale, xScale, xScale);
        }

        isLerp = true;
    }
    private float lerpStart, lerpEnd, lerpT, lerpD, lerpF;

    private bool isLerp;
    private float dis;

    Vector3 lerpPosTemp;

    // Update is called once per frame
    void Update()
    {
        if (isLerp && currentPasser < MovingCars.Length)
        {
            if (!sfxPlayed)
            {
                // Only the horizontal world distance to the driver counts. Once the car is close,
                // sfxPlayed latches for the rest of the pass, and a clip already playing is not
                // restarted.
                dis = Mathf.Abs(MovingCars[currentPasser]._trasnform.position.x - Story_GamePlay.Instance.MyCharacter.MyDriver.MyTransform.position.x);
                if (dis < DistanceBeforeCameraPlay)
                {
                    sfxPlayed = true;
                    if (!_sourceSfx.isPlaying)
                    {
                        _sourceSfx.Play();
                    }
                }
            }

            lerpT += Time.deltaTime;
            lerpF = lerpT / lerpD;
            // On arrival the car is snapped to the end so no overshoot remains, hidden, and the
            // next pass is scheduled by name.
            if (lerpF >= 1)
            {
                lerpPosTemp = MovingCars[currentPasser]._trasnform.localPosition;
                lerpPosTemp.x = lerpEnd;
                MovingCars[currentPasser]._trasnform.localPosition = lerpPosTemp;
                isLerp = false;
                MovingCars[currentPasser]._gameObject.SetActive(false);
                Invoke("makePasser", UnityEngine.Random.Range(Min, Max));
            }
            else
            {
                // Only x changes; y and z come from the current position.
                lerpPosTemp = MovingCars[currentPasser]._trasnform.localPosition;
                lerpPosTemp.x = Mathf.Lerp(lerpStart, lerpEnd, lerpF);
                MovingCars[currentPasser]._trasnform.localPosition = lerpPosTemp;
            }
        }

    }
}
