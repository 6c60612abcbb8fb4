/*
 * Counts the player's coins and plays a coin burst effect. IncreaseCoins adds to a static total
 * and to this wallet's round income, raises OnCoinIncreased and forwards the amount to
 * MainManager. ActivateCoinsInSphere spawns six pooled coins, each aimed at a circle point and
 * then at a final point above the spawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerWallet : MonoBehaviour
{
    [SerializeField] Transform coinSpawnPos;
    [SerializeField] Transform coinCircleSpawnPosesParent;
    Transform[] coinCircleSpawnPoses;

    /// <summary>
    /// Static, so it is shared by all wallets and reset to 0 whenever any wallet wakes.
    /// </summary>
    public static int totalCoins;
    public int roundIncome;

    public event Action OnCoinIncreased;

    private void Awake()
    {
        totalCoins = 0;
    }

    private void Start()
    {
        // Circle targets are the parent's children in sibling order. Six of them are indexed, so
        // the parent needs at least six children.
        coinCircleSpawnPoses = new Transform[coinCircleSpawnPosesParent.childCount];

        for (int i = 0; i < coinCircleSpawnPoses.Length; i++)
        {
            coinCircleSpawnPoses[i] = coinCircleSpawnPosesParent.GetChild(i);
        }
    }

    public void IncreaseCoins(int coinAmount)
    {
        totalCoins += coinAmount;
        roundIncome += coinAmount;
        OnCoinIncreased?.Invoke();
        MainManager.Instance.AddCoin(coinAmount);
    }

    public void ActivateCoinsInSphere()
    {
        // Coins start 0.07 seconds apart, giving delays 0, 0.07 and so on up to 0.35. The burst
        // starts 2 units above coinSpawnPos and ends 8.3 units above that.
        float delay = 0;
        Vector3 firstCoinPos = coinSpawnPos.position;
        firstCoinPos.y += 2;
        Vector3 finalPos = firstCoinPos;
        finalPos.y +=8.3f;
        coinCircleSpawnPosesParent.transform.position = firstCoinPos;
        coinCircleSpawnPosesParent.gameObject.SetActive(true);
        // The circle parent is hidden again after 0.5 seconds; the coins keep references to its
        // child transforms.
        StartCoroutine(DeactivateCoinCircleParent());

        for (int i = 0; i < 6; i++)
        {
            SetupCoin(delay, firstCoinPos, finalPos, i);
            delay += 0.07f;
        }
    }

    void SetupCoin(float coinDelay, Vector3 coinFirstPos, Vector3 coinFinalPos, int i)
    {
        print(CoinPool.instance);
        GameObject go = CoinPool.instance.GetObjFromPool(coinFirstPos);
        print(go);

        // If the pool returns null, that coin is skipped.
        if (go != null)
        {
            Coin coin = go.GetComponent<Coin>();
            coin.CircleTarget = coinCircleSpawnPoses[i];
            coin.FinalTarget = coinFinalPos;
            coin.Delay = coinDelay;
        }
    }

    IEnumerator DeactivateCoinCircleParent()
    {
        yield return new WaitForSeconds(0.5f);
        coinCircleSpawnPosesParent.gameObject.SetActive(false);
    }
}
