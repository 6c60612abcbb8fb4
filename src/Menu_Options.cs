/*
 * Controls the options window. Opening it shows the version line and sets the music and dialogue
 * toggles from MainManager's mute flags. Each toggle writes the opposite of its state back to the
 * flag and refreshes the audio mixer. It can also open the credits through the Menu singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_Options : MonoBehaviour
{
    [SerializeField] GameObject _obj;

    [SerializeField] Text _versionText;

    [SerializeField] Toggle _musicToggle;
    [SerializeField] Toggle _dialogueToggle;

    public void Active()
    {
        _obj.SetActive(true);
        // Builds the line from the app version and the server title ID, a fixed "ER3" separator
        // and the player's server ID, in that order.
        _versionText.text = "Version: " + Application.version + " - " + ServerSystem.Instance.playfabTitleID + "ER3" + ServerSystem.Instance.PlayfabID;

        // A toggle is on when the matching channel is not muted, so the flag is always set to the
        // opposite of the toggle.
        _musicToggle.isOn = !MainManager.Instance.AudioVolume_Musics_Mute;
        _dialogueToggle.isOn = !MainManager.Instance.AudioVolume_Dialogues_Mute;

    }
    public void Deactive()
    {
        _obj.SetActive(false);
    }

    public void OnMusicToggleClick()
    {
        MainManager.Instance.AudioVolume_Musics_Mute = !_musicToggle.isOn;
        MainManager.Instance.RefreshAudioMixer();
    }

    public void OnDialoguesToggleClick()
    {
        MainManager.Instance.AudioVolume_Dialogues_Mute = !_dialogueToggle.isOn;
        MainManager.Instance.RefreshAudioMixer();
    }

    public void OnCreditsClick()
    {
        Menu.Instance.ShowCredits();
    }
}
