/*
 * A ScriptableObject asset that records story event names per checkpoint index while Recording is
 * on. AddEvent skips names already recorded anywhere. Otherwise it appends the name to that
 * checkpoint's entry, or creates a new entry for the checkpoint. GetEvents collects every event
 * recorded before a checkpoint so that a load can replay them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "CheckPoint/CheckPointData")]
public class CheckPointData : ScriptableObject
{
    [System.Serializable]
	public class CPD
	{
		public string Name;
		public int CheckPointIndex;
		public List<string> Events;
	}

	public string Name;
    public bool Recording = false;
	public List<CPD> Datas;

	[ContextMenu("DeleteEpisode")]
	public void DeleteEpisode()
	{
    }

	public void ForceSerialization()
	{

	}

	public void AddEvent(int checkPointIndex, string eventName)
	{
		// When Recording is off, nothing is stored.
		if (!Recording)
		{
			return;
		}

		for (int i = 0; i < Datas.Count; i++)
		{
			for (int j = 0; j < Datas[i].Events.Count; j++)
			{
				// Duplicates are checked across every checkpoint, ignoring case and surrounding
				// spaces, so " Door " matches "door".
				if (Datas[i].Events[j].ToLower().Trim() == eventName.ToLower().Trim())
				{
					return;
				}
			}
		}

		for (int i = 0; i < Datas.Count; i++)
		{
			if (Datas[i].CheckPointIndex == checkPointIndex)
			{
				if (Datas[i].Events.IndexOf(eventName) == -1)
				{
					Datas[i].Events.Add(eventName);
					ForceSerialization();
				}
				return;
			}
		}

		CPD c = new CPD();
		// For example, asset Name "Ep1" with index 3 gives "Ep1_C_3".
		c.Name = Name + "_C_" + checkPointIndex.ToString();
		c.CheckPointIndex = checkPointIndex;
		c.Events = new List<string>();
		c.Events.Add(eventName);
		Datas.Add(c);
		ForceSerialization();
	}

	public string[] GetEvents(int checkPointIndex)
	{
		List<string> temp = new List<string>();
		for (int i = 0; i < Datas.Count; i++)
		{
			// Strictly less than: events of the requested checkpoint itself are left out, and
			// index 0 yields an empty array.
			if (Datas[i].CheckPointIndex < checkPointIndex)
			{
				for (int j = 0; j < Datas[i].Events.Count; j++)
				{
					temp.Add(Datas[i].Events[j]);
				}
			}
		}
		return temp.ToArray();
	}

	
}
