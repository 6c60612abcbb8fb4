/*
 * A singleton pool that creates poolSize inactive passengers as its children up front. It hands
 * them out at a given position with a skeleton variant drawn without repeats, and takes them back
 * when they walk off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class PassengerPool : MonoBehaviour
{
    [SerializeField] private GameObject passengerPrefab;
    [SerializeField] private int poolSize = 4;
    Queue<GameObject> passengerQueue = new Queue<GameObject>();
    [SerializeField] private List<int> allSkeletonsList;
    private List<int> availableSkeletons = new List<int>();
    public static PassengerPool instance;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else if(instance != this)
        {
            Destroy(gameObject);
        }
        InitializePool();
        availableSkeletons.AddRange(allSkeletonsList);
    }

    private void InitializePool()
    {
        for (int i = 0;  i < poolSize; i++)
        {
            GameObject thisObj = Instantiate(passengerPrefab, transform);
            thisObj.SetActive(false);
            passengerQueue.Enqueue(thisObj);
        }
    }

    public GameObject GetObjFromPool(Vector3 targetPos)
    {
        GameObject thisObj = passengerQueue.Dequeue();
        // Draws from availableSkeletons like a bag: each listed index is used once before the list
        // refills. For example, with 0, 1 and 2, three spawns use all three in some order.
        int index = Random.Range(0, availableSkeletons.Count);
        thisObj.GetComponent<Passenger>().ActivateSpineMecanim(availableSkeletons[index]);
        thisObj.SetActive(true);
        thisObj.transform.position = targetPos;
        availableSkeletons.Remove(availableSkeletons[index]);
        if(availableSkeletons.Count == 0)
        {
            availableSkeletons.AddRange(allSkeletonsList);
        }
        return thisObj;
    }

    public void ReturnObjToPool(GameObject passenger)
    {
        passenger.SetActive(false);
        // Returned passengers go to the back of the queue, so the one idle longest is handed out
        // next.
        passengerQueue.Enqueue(passenger);
    }
}
