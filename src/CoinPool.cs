/*
 * Keeps a fixed set of coin objects, created inactive in Awake, and hands them out and takes them
 * back through a queue. The first instance becomes the static instance that coins use to return
 * themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinPool : MonoBehaviour
{
    [SerializeField]
    private GameObject coinPrefab;

    [SerializeField]
    private int poolSize = 4;

    public static CoinPool instance;
    
    Queue<GameObject> coinQueue = new Queue<GameObject>();
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        InitializePool();
    }

    private void InitializePool()
    {
        coinQueue = new Queue<GameObject>();
        for (int i = 0; i < poolSize; i++)
        {
            GameObject coin = Instantiate(coinPrefab);
            coin.SetActive(false);
            coinQueue.Enqueue(coin);
        }
    }

    public GameObject GetObjFromPool(Vector3 targetPos)
    {
        // Dequeue throws InvalidOperationException once all poolSize coins are out, because the
        // pool never grows.
        GameObject coin = coinQueue.Dequeue();
        coin.SetActive(true);
        coin.transform.position = targetPos;
        return coin;
    }

    public void ReturnObjToPool(GameObject coin)
    {
        coin.SetActive(false);
        // Returned coins go to the back, so the coin returned earliest is handed out next.
        coinQueue.Enqueue(coin);
    }
}
