/*
 * Episode button that shows lock and done marks. Clicking a locked button shows a message box and
 * does nothing else. Otherwise it asks for confirmation, and on yes restarts the story from that
 * episode through StartNewEpisode.
 */
using UnityEngine;

public class Menu_SelectEpisode_Button : MonoBehaviour
{
    [SerializeField]
    GameObject _lockObj, _tickObj;

    bool _isLock;
    int _index;

    public void Active(int index ,bool isLock, bool isDone)
    {
        _index = index;
        _isLock = isLock;
        _lockObj.SetActive(isLock);
        _tickObj.SetActive(isDone);
    }

    public void OnClick()
    {
        if (_isLock)
        {
            MessageBox.Instance.ShowMessage("ﺖﻤﺴﻗ ﻦﯾﺍ ﻥﺩﺮﻛ ىﺯﺎﺑ ىﺍﺮﺑ", "...ﯽﻨﻛ ﻡﻮﻤﺗ ﻭﺭ ﺶﻠﺒﻗ ﺖﻤﺴﻗ ﺪﯾﺎﺑ", null);
            return;
        }


        MessageBox.Instance.AskMeessage("؟ﻪﺸﺑ ﻉﻭﺮﺷ * ىﺍﺪﺘﺑﺍ ﺯﺍ ﻥﺎﺘﺳﺍﺩ ﻪﻛ ىﺍﻮﺨﯿﻣ".Replace("*", Episodes.Instance.GameEpisodes[_index].FarsiName), ".ﻪﺸﯿﻣ کﺎﭘ ﺖﺘﻓﺮﺸﯿﭘ ﻪﻤﻫ ىﺭﻮﺠﻨﯾﺍ", delegate (bool r) {

            if(r) Episodes.Instance.StartNewEpisode(_index);

        });

        
    }
}
