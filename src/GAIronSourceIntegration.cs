/*
 * Static ListenForImpressions has an empty body, so its callback never runs.
 */
using System;


public class GAIronSourceIntegration
{
  

    public static void ListenForImpressions(Action<string> callback)
    {
       
    }
}
