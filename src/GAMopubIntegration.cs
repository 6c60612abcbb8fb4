/*
 * Static ListenForImpressions has an empty body; the callback is ignored entirely.
 */
using System;


public class GAMopubIntegration
{
  

    public static void ListenForImpressions(Action<string> callback)
    {
        
    }
}
