/*
 * Static ListenForImpressions takes a callback, keeps nothing, and calls nothing.
 */
using System;


public class GAMaxIntegration
{
    
  

    public static void ListenForImpressions(Action<string> callback)
    {
        
    }
}
