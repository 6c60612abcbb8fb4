/*
 * Connection screen. After the normal scene start it asks ServerSystem to connect and shows a
 * spinner meanwhile. On success it moves on to Menu with a fade; on failure it shows an error page
 * with a message picked by the error kind.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionServerScene : SceneController
{
    public Text ErrorText;
    public GameObject ConnectingObj;
    public GameObject ErrorPage;

    protected override void Start()
    {
        base.Start();

        Connect();
    }

    /// <summary>
    /// Public so it can run again as a retry; it resets both panels first.
    /// </summary>
    public void Connect()
    {
        ConnectingObj.SetActive(true);
        ErrorPage.SetActive(false);

        ServerSystem.Instance.Connect(onSucces, onError);
    }

    public void onSucces()
    {
        ConnectingObj.SetActive(false);
        ErrorPage.SetActive(false);

        Scenes.Load(SceneEnum.Menu);
    }

    private void onError(ServerSystem.Error obj)
    {
        ConnectingObj.SetActive(false);
        ErrorPage.SetActive(true);

        switch (obj)
        {
            case ServerSystem.Error.NoInternet:
                ErrorText.text = "ﺖﺴﯿﻧ ﻞﺼﺘﻣ ﺖﻧﺮﺘﻨﯾﺍ ﻪﺑ ﻩﺎﮕﺘﺳﺩ";
                break;
            case ServerSystem.Error.FailedToConnect:
                ErrorText.text = "ﺪﻣﺁ ﺶﯿﭘ ﯽﻠﻜﺸﻣ ﺭﻭﺮﺳ ﺎﺑ ﻁﺎﺒﺗﺭﺍ ﺭﺩ";
                break;
        }
    }
}
