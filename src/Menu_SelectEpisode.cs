/*
 * Drives the episode selection menu. Active reads the current episode state, labels the start
 * button for a new episode, a continued one or free play, and sets each episode button's lock and
 * done marks. OnClickContune uses the state cached by Active, so Active must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_SelectEpisode : MonoBehaviour
{
    [SerializeField]
    Text _startButtonText;
    [SerializeField]
    string newEpisodeText, contuneEpisodeText, freePlayText;

    [SerializeField]
    GameObject _obj;
    [SerializeField]
    Menu_SelectEpisode_Button[] _buttons;

    Episodes.EpisodeState state;

    public void Active()
    {
        _obj.SetActive(true);
        state = Episodes.Instance.GetCurrentEpisode();
        Debug.Log(state.FarsiName);
        Debug.Log(state.episodeIndex);
        Debug.Log(state.IsLastEpisode);
        Debug.Log(state.IsNew);


        if (!state.IsLastEpisode)
        {
            if (state.IsNew)
            {
                // Any "*" in the text template is replaced by the episode's Farsi name.
                _startButtonText.text = newEpisodeText.Replace("*", state.FarsiName);
            }
            else
            {
                _startButtonText.text = contuneEpisodeText.Replace("*", state.FarsiName);
            }
        }
        else
        {
            _startButtonText.text = freePlayText;
        }

        for (int i = 0; i < _buttons.Length; i++)
        {
            bool isLock = false;
            // The first button is never locked, and each later button unlocks only when the
            // previous episode is done; for example, button 2 stays locked until
            // GameEpisodes[1].IsDone is true. GameEpisodes must be at least as long as _buttons.
            if(i < 1)
            {
                isLock = false;
            }
            else
            {
                isLock = !Episodes.Instance.GameEpisodes[i - 1].IsDone;
            }

            _buttons[i].Active(i, isLock, Episodes.Instance.GameEpisodes[i].IsDone);
        }
    }

    public void Deactive()
    {
        _obj.SetActive(false);
    }

    public void OnClickContune()
    {
        if (state.IsNew)
            Episodes.Instance.StartNewEpisode(state.episodeIndex);
        else
            Episodes.Instance.OnContuneGameClick();
    }
}
