/*
 * Static ListenForImpressions takes a string callback and never stores or calls it.
 */
using System;


public class GAFyberIntegration
{
  

    
    public static void ListenForImpressions(Action<string > callback)
    {
        
    }
}
