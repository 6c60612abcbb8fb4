// Helper of the plugin stand-ins (stands in for the network under the third-party plugins): runs a
// service's answer on a later frame through a hidden MonoBehaviour kept across scene loads.
using System;
using System.Collections;
using UnityEngine;

namespace PluginStandIns
{
    public class Later : MonoBehaviour
    {
        static Later runner;

        public static void Run(Action answer)
        {
            if (runner == null)
            {
                var go = new GameObject("PluginStandIns");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<Later>();
            }
            runner.StartCoroutine(Answer(answer));
        }

        static IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
