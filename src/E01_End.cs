/*
 * Marks the first game episode as done and shows a message box whose close callback does nothing.
 */
using UnityEngine;


using Conversation;

public class E01_End : MonoBehaviour
{
    public void OnEnd()
    {

        Episodes.Instance.GameEpisodes[0].IsDone = true;
        MessageBox.Instance.ShowMessage(".ﺪﺷ ﻡﺎﻤﺗ ﻝﻭﺍ ﺖﻤﺴﻗ", "ﻪﺸﻧ کﺎﭘ ﺖﺘﻓﺮﺸﯿﭘ ﺎﺗ ﻦﻜﻧ کﺎﭘ ﻭﺭ ىﺯﺎﺑ ﻩﺪﻣﻮﯿﻧ ىﺯﺎﺑ ﺖﯾﺪﭘﺍ ﺎﺗ", () => { });
    }
}
