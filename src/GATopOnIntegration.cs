/*
 * Static ListenForImpressions does nothing with its string callback and holds no state.
 */
using System;

public class GATopOnIntegration
{
  

   

    public static void ListenForImpressions(Action<string> callback)
    {
        
    }
}
