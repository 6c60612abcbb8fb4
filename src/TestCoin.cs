/*
 * Test component for the coin effects. In the editor, OnValidate places Point on a curved path
 * between StartPos and EndPos at fraction Flow, bowed by Width. At run time, keys trigger a coin
 * flight and toggle the CoinSystem panel.
 */
using System;
using UnityEngine;

public class TestCoin : MonoBehaviour
{
    public Transform StartPos;
    public Transform EndPos;

    public float Width;
    public Transform Point;

    [Range(0, 1)]
    public float Flow;

    public RectTransform TestPoint;

    /// <summary>
    /// Splits the segment at its midpoint A and quarter points B and C, pushes B and C opposite
    /// ways by depth, then interpolates in three rounds with the same f. An f of 0 returns start
    /// and an f of 1 returns target.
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
    /// <summary>
    /// Takes the direction's angle in degrees, subtracts 90 and wraps the result into 0 to 360. It
    /// then returns the cosine and sine of that angle as x and y.
    /// </summary>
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

    void OnValidate()
    {
        Point.position = GetPos(StartPos.position, EndPos.position, Flow, Width);
    }

    // Update is called once per frame
    void Update()
    {
        // M flies 25 coins with id test toward the coin counter and adds 25 coins when the first
        // one arrives; Z shows the panel and X hides it.
        if (Input.GetKeyDown(KeyCode.M))
        {
            CoinVisualizer.Instance.ShowCoin("test", TestPoint.position, CoinSystem.Instance.GetWorldCoinPos(), 25, () =>
            {
                CoinSystem.Instance.AddCoin(25);
            });
        }
        if (Input.GetKeyDown(KeyCode.Z))
        {
            CoinSystem.Instance.SetState(CoinSystem.VisibilityState.IsShowen);
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            CoinSystem.Instance.SetState(CoinSystem.VisibilityState.IsHidden);
        }
    }
}
