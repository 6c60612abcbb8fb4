/*
 * Flies pooled coin icons from a start point to a target RectTransform. ShowCoin or ShowCoinFromUI
 * registers the caller's callback under an id and starts a coroutine that activates one free coin
 * per SpawnDelay. Each coin then moves on its own in Update and reports its id on arrival, and the
 * first arrival runs and removes the callback; if no coin flew, the spawning's end does. The
 * callback dictionary is created in Start, so calls must come after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinVisualizer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the last instance awakened.
    /// </summary>
    public static CoinVisualizer Instance { get { return _refrence; } }
    private static CoinVisualizer _refrence;

    public CoinVisualizer_Coin[] Coins;

    public Canvas MyCanvas;
    private void Awake()
    {
        _refrence = this;
    }
    void Start()
    {
        _showCoinDic = new Dictionary<string, Action>();
    }

    /// <summary>
    /// Returns the first coin whose GameObject is inactive, or null when the pool is exhausted.
    /// </summary>
    public CoinVisualizer_Coin GetFreeCoin()
    {
        for (int i = 0; i < Coins.Length; i++)
        {
            if (!Coins[i].MyGameObject.activeSelf)
            {
                return Coins[i];
            }
        }
        return null;
    }


    public float CurveDepth;
    public float SpawnDelay;
    public float MoveDuration;

    /// <summary>
    /// Projects a world point to the screen with Camera.main, maps it into the canvas rectangle,
    /// and returns that point in world space on the canvas.
    /// </summary>
    public Vector3 worldToUISpace(Canvas parentCanvas, Vector3 worldPos)
    {
        //Convert the world for screen point so that it can be used with ScreenPointToLocalPointInRectangle function
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        Vector2 movePos;

        //Convert the screenpoint to ui rectangle local point
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, screenPos, parentCanvas.worldCamera, out movePos);
        //Convert the local point to world point
        return parentCanvas.transform.TransformPoint(movePos);
    }

    bool firstArrived;
    int currentCount;
    Action ShowCoin_onArrived;

    /// <summary>
    /// Same as ShowCoin, but the start is already in canvas space. Dictionary.Add throws if id is
    /// still registered, so an id can be reused only after its callback has run.
    /// </summary>
    public void ShowCoinFromUI(string id, Vector3 uiPos, RectTransform targetWorldPos, int count, Action onArrived = null)
    {
        _showCoinDic.Add(id, onArrived);
        currentCount = count;
        firstArrived = false;
        StartCoroutine(_showCoin(id, uiPos, targetWorldPos, count));
    }
    public void ShowCoin(string id, Vector3 startWorldPos, RectTransform targetWorldPos, int count, Action onArrived = null)
    {
        _showCoinDic.Add(id, onArrived);
        Vector3 uipos = worldToUISpace(MyCanvas, startWorldPos);
        currentCount = count;
        firstArrived = false;
        StartCoroutine(_showCoin(id, uipos, targetWorldPos, count));
    }

    /// <summary>
    /// Waits SpawnDelay in scaled time before each coin, so spawning stops while timeScale is zero.
    /// When no coin is free, that slot is skipped, so fewer than count may fly. When none flew (a
    /// count of zero, or no coin ever free), the callback runs once the spawning ends.
    /// </summary>
    IEnumerator _showCoin(string id, Vector3 startWorldPos, RectTransform targetWorldPos, int count)
    {
        bool flew = false;
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(SpawnDelay);
            CoinVisualizer_Coin c = GetFreeCoin();
            if (c != null)
            {
                c.Active(id, startWorldPos, targetWorldPos, CurveDepth, MoveDuration, OnArrivedItem);
                flew = true;
            }
        }
        if (!flew)
            OnArrivedItem(id);
    }

    /// <summary>
    /// Only the first coin of an id finds the entry; it runs the callback and removes it, so later
    /// coins of the same id do nothing here. Example: 25 coins grant their reward once.
    /// </summary>
    private void OnArrivedItem(string id)
    {
        if (_showCoinDic.ContainsKey(id))
        {
            if (_showCoinDic[id] != null)
            {
                _showCoinDic[id]();
            }
            _showCoinDic.Remove(id);
        }
    }


    public Dictionary<string, Action> _showCoinDic;

}

/// <summary>
/// One pooled coin icon that moves itself once activated.
/// </summary>
public class CoinVisualizer_Coin : MonoBehaviour
{
    public GameObject MyGameObject;
    public RectTransform MyRectTransform;
    public AudioSource MyAudio;
    private Vector3 _startPos;
    private Vector3 _targetPos;


    private RectTransform tTransform;
    private float _depth;

    private string _id;

    private Action<string> Active_OnEnd;
    /// <summary>
    /// Stores the target transform rather than its position, because Update reads it every frame.
    /// The start's z is zeroed, and activating the coin makes GetFreeCoin treat it as busy.
    /// </summary>
    public void Active(string id, Vector3 startPos, RectTransform targetPos, float depth, float time, Action<string> onEnd)
    {
        _id = id;
        Active_OnEnd = onEnd;
        startPos.z = 0;
        tTransform = targetPos;
        _depth = depth;
        _startPos = startPos;
        MyRectTransform.position = startPos;
        lerpD = time;
        lerpT = 0;
        MyGameObject.SetActive(true);
        isLerp = true;
        MyAudio.Play();
    }

    public void Deactive()
    {
        MyGameObject.SetActive(false);
    }
    private bool isLerp;
    private float lerpF;
    private float lerpT;
    private float lerpD;
    private float timeScale;

    /// <summary>
    /// Advances by deltaTime times the inverse of timeScale, like CoinSystem's counts, and moves in
    /// a straight line toward the target's current position. At fraction 1 it snaps to the target,
    /// reports its id and deactivates.
    /// </summary>
    private void Update()
    {
        if (Time.timeScale > 0)
        {
            timeScale = 1 / Time.timeScale;
        }
        else
        {
            timeScale = 1;
        }
        if (isLerp)
        {
            lerpT += Time.deltaTime * timeScale;
            lerpF = lerpT / lerpD;
            if (lerpF >= 1)
            {
                MyRectTransform.position = tTransform.position;
                if (Active_OnEnd != null)
                {
                    Active_OnEnd(_id);
                }
                isLerp = false;
                Deactive();
                return;
            }
            else
            {
                MyRectTransform.position = Vector3.Lerp(_startPos, tTransform.position, lerpF);
            }
        }


    }

    /// <summary>
    /// Same curve as TestCoin.GetPos, built from the midpoint and quarter points offset by depth.
    /// </summary>
    private Vector3 GetPos(Vector3 start, Vector3 target, float f, float depth)
    {



        Vector3 A = (start + target) / 2;
        Vector3 B = (start + A) / 2;
        Vector3 C = (A + target) / 2;


        B = B + (GetAmoodDirection(start, A) * depth);
        C = C - (GetAmoodDirection(A, target) * depth);


        Vector3 one = Vector3.Lerp(start, B, f);
        Vector3 two = Vector3.Lerp(B, A, f);
        Vector3 three = Vector3.Lerp(A, C, f);
        Vector3 four = Vector3.Lerp(C, target, f);

        Vector3 five = Vector3.Lerp(one, two, f);
        Vector3 six = Vector3.Lerp(three, four, f);

        return Vector3.Lerp(five, six, f);
    }
    private Vector3 GetAmoodDirection(Vector3 start, Vector3 target)
    {
        Vector3 me = new Vector3();



        Vector3 f = target - start;
        float angle = Mathf.Atan2(f.y, f.x) * Mathf.Rad2Deg;

        angle -= 90;
        angle = angle % 360;
        if (angle < 0)
        {
            angle += 360;
        }

        me.x = Mathf.Cos(angle * Mathf.Deg2Rad);
        me.y = Mathf.Sin(angle * Mathf.Deg2Rad);
        return me;
    }

}
