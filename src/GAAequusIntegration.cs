/*
 * Static ListenForImpressions accepts a two-string callback but never stores or calls it.
 */
using System;



public class GAAequusIntegration
{
     
    public static void ListenForImpressions(Action<string, string> callback)
    {
        
    }
}
