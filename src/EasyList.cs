using System;
using System.Collections.Generic;
using UnityEngine;

public class EasyList : MonoBehaviour
{
    static EasyList _refrence;
    public List<string> Teams;
    public List<string> AdditionalTeams;

    public event Action OnAddTeam;
    public static EasyList Instance { get { return _refrence; } }

    void Awake()
    {
        _refrence = this;
    }

    // EasyList
    public int Count { get { return PlayerPrefs.GetInt("EasyListC", 0); } set { PlayerPrefs.SetInt("EasyListC", value); } }
    public string GetName(int index) { return PlayerPrefs.GetString("EL-" + index); }
    public void SetName(int index, string name) { PlayerPrefs.SetString("EL-" + index, name); }

    void Start()
    {
        Load();
    }

    /// <summary>
    /// Saved teams load first, then the inspector's AdditionalTeams are appended on every load.
    /// </summary>
    void Load()
    {
        Teams = new List<string>();
        for (int i = 0; i < Count; i++)
        {
            Teams.Add(GetName(i));
        }
        for (int i = 0; i < AdditionalTeams.Count; i++)
        {
            Teams.Add(AdditionalTeams[i]);
        }
    }

    /// <summary>
    /// Save writes the player's teams only; the additional teams, which Load appends after them, are
    /// left out so they are not stored and appended again.
    /// </summary>
    void Save()
    {
        // Count is written before the names; entries beyond the new count are left in storage but
        // never read.
        Count = Teams.Count - AdditionalTeams.Count;
        for (int i = 0; i < Count; i++)
        {
            SetName(i, Teams[i]);
        }
    }

    /// <summary>
    /// Duplicates are not checked, so the same id can be added more than once. The team goes before
    /// the additional teams, with the player's saved ones.
    /// </summary>
    public void AddTeam(string teamId)
    {
        Teams.Insert(Teams.Count - AdditionalTeams.Count, teamId);
        Save();
        OnAddTeam?.Invoke();
    }

    /// <summary>
    /// Linear search with ordinal string equality; an unknown id returns false.
    /// </summary>
    public bool IsEasy(string teamId)
    {
        for (int i = 0; i < Teams.Count; i++)
        {
            if (Teams[i] == teamId)
            {
                return true;
            }
        }
        return false;
    }
}
