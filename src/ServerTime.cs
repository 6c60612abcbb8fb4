/*
 * Supplies a server-side clock that is cached for up to an hour. GetTime extrapolates from the
 * last synced value and refetches once the sync is an hour old. The fetch tries a plain web time
 * service and falls back to a PlayFab cloud script; while not Online it just uses the device
 * clock.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using UnityEngine;

public class ServerTime : MonoBehaviour
{
    DateTime serverTime;
    DateTime syncTime;

    public void FetchUctTime(Action<DateTime> onDone, Action<string> onError = null)
    {
        if (ServerSystem.Instance.CurrentState == ServerSystem.State.Online)
        {
            StartCoroutine(_FetchUctTime(onDone, onError));
        }
        else
        {
            onDone(DateTime.Now);
        }
    }

    IEnumerator _FetchUctTime(Action<DateTime> onDone, Action<string> onError)
    {
        DateTime dateTime = DateTime.MinValue;

        // Get the current time from the game's time service
        WWW www = new WWW("http://" + "timeservice.example/_webservices/currenttime.php");
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // Parse Javascript epoch quickly and easily
            long ticks;
            // The body must be an integer count of milliseconds since the Unix epoch. An HTTP
            // error or non-integer text skips to the PlayFab fallback.
            if (System.Int64.TryParse(www.text, out ticks))
            {
                // Create a new Data instance at Unix epoch:
                dateTime = new DateTime(1970, 1, 1);
                // Add Javascript time to the data
                dateTime = dateTime.AddMilliseconds(ticks);

                ////to iran
                dateTime = dateTime.AddSeconds(3.5f * 60 * 60);

                if (onDone != null)
                    onDone(dateTime);

                yield break;
            }
        }

        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "getUTC"
        };

        // Reached only after the web service fails. The getUTC cloud script must return
        // milliseconds in messageValue; a non-numeric value reports "Playfab Unknown Error".
        PlayFabClientAPI.ExecuteCloudScript(request, result =>
           {

               object jsonData;

               ((JsonObject)result.FunctionResult).TryGetValue("messageValue", out jsonData);

               double ticks = 0;

               if (double.TryParse(jsonData.ToString(), out ticks))
               {
                   // Create a new Data instance at Unix epoch:
                   dateTime = new DateTime(1970, 1, 1);
                   // Add Javascript time to the data
                   dateTime = dateTime.AddMilliseconds(ticks);

                   ////to iran
                   dateTime = dateTime.AddSeconds(3.5f * 60 * 60);

                   if (onDone != null)
                       onDone(dateTime);
               }
               else
               {
                   if (onError != null)
                       onError("Playfab Unknown Error");
               }

           }, error =>
           {
               if (onError != null)
                   onError(error.ErrorMessage);
           });
    }
    
    public void GetTime(Action<DateTime> result, Action<string> Error=null)
    {
        // The first call always fetches, because syncTime starts at DateTime.MinValue. A failed
        // fetch leaves syncTime unchanged, so the next call tries again.
        TimeSpan T = DateTime.Now - syncTime;
        if (T >= new TimeSpan(1, 0, 0))
        {
            FetchUctTime((DateTime result2) => {
                // Any result is cached for the next hour, including the device time returned while
                // offline.
                syncTime = DateTime.Now;
                serverTime = result2;
                if (result != null)
                    result(serverTime);
            }, (string error) => {
                if (Error != null)
                    Error(error);

            });
        }
        else
        {
            if (result != null)
                result(serverTime + T);
        }
    }
}
