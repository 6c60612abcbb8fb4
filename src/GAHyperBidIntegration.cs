/*
 * MonoBehaviour whose static ListenForImpressions ignores its callback and does nothing.
 */
using System;
using UnityEngine;


public class GAHyperBidIntegration : MonoBehaviour
{
    public static void ListenForImpressions(Action<string> callback)
    { 
       
    }
}
