/*
 * Spawns a pooled passenger at a random spawn point right away, then again every
 * delayBetweenPassengers seconds, each wait followed by a fresh coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PassengerActivator : MonoBehaviour
{
    [SerializeField] private float delayBetweenPassengers = 3f;
    [SerializeField] private Transform[] spawnPositions;

    private void Start()
    {
        StartCoroutine(ActivateNewPassenger());
    }

    IEnumerator ActivateNewPassenger()
    {
        CallForNewPassenger();

        yield return new WaitForSeconds(delayBetweenPassengers);

        StartCoroutine(ActivateNewPassenger());
    }

    private void CallForNewPassenger()
    {
        // Each spawn takes one passenger out of PassengerPool's queue.
        PassengerPool.instance.GetObjFromPool(spawnPositions[Random.Range(0, spawnPositions.Length)].position);
    }
}
