/*
 * Keeps the current language, saves it to ObscuredPrefs and announces changes through
 * OnChangeLanguage. Start reapplies the saved choice, which writes it back at once, so from the
 * first launch on a value is always stored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using ArabicSupport;
using CodeStage.AntiCheat.ObscuredTypes;

public class LanguageHandler : MonoBehaviour
{
    [Serializable]
    public class TranslatedText
    {
        public string Text;
        public bool IsAlignRight;
        public bool RTLRequired;
    }
    [Serializable]
    public class TempText
    {
        public string ID;
        [Multiline]
        public string Text;
    }
    public enum Language
    {
        Persian,
        English,
        French,
        German,
        Spanish,
    }

    private static LanguageHandler _refrence;
    public static LanguageHandler Instance
    {
        get
        {
            return _refrence;
        }
    }

    public Language CurrentLanguage;

    public bool CanSelectLanguage;

    public event Action<Language> OnChangeLanguage;

    public bool FirstTimeInitLanguage;

    public TempText[] TempList;

    void Awake()
    {
        _refrence = this;
    }

    void Start()
    {
        ChangeLangauge(SavedLanguage);
    }
    /// <summary>
    /// Reading has a side effect: a stored -1, or no value at all, sets FirstTimeInitLanguage and
    /// falls back to the inspector's CurrentLanguage. The stored int is cast unchecked, so any
    /// number comes back as a Language.
    /// </summary>
    public Language SavedLanguage
    {
        get
        {
            var a = ObscuredPrefs.GetInt("Languege", -1);
            if (a == -1)
            {
                FirstTimeInitLanguage = true;
                return CurrentLanguage;
            }
            else
            {
                FirstTimeInitLanguage = false;
                return (Language)a;
            }
        }
        set
        {
            ObscuredPrefs.SetInt("Languege", (int)value);
        }
    }

    public void Save()
    {
        SavedLanguage = CurrentLanguage;
    }

    /// <summary>
    /// Subscribers are told after the value is saved.
    /// </summary>
    public void ChangeLangauge(Language l)
    {
        CurrentLanguage = l;
        Save();
        if (OnChangeLanguage != null)
            OnChangeLanguage(CurrentLanguage);
    }
    /// <summary>
    /// No lookup is done: the ID itself is returned as the text, and Persian turns on right
    /// alignment and RTL.
    /// </summary>
    public TranslatedText GetTranslatedText(string textID)
    {


        return new TranslatedText()
        {
            IsAlignRight = CurrentLanguage == Language.Persian,
            RTLRequired = CurrentLanguage == Language.Persian,
            Text = textID
        };
    }

}
