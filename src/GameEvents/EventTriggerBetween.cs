/*
 * Turns a set of objects to the GoActive state while a named start event exists and its end event
 * does not, and to the opposite state otherwise. OnEnable applies the current state from
 * EventManager and then subscribes to three events; OnDisable unsubscribes, so the object reacts
 * only while enabled. Incoming names are compared with the trimmed, lowercased configured names.
 */
using UnityEngine;

namespace GameEvents
{
	public class EventTriggerBetween : MonoBehaviour {

		public EventClass Event;




		private void OnEnable()
		{
			// Initial state: on only when the start exists and the end does not; every other case
			// sets the off state.
			if (EventManager.Instance.IsExistEvent(Event.StartName))
			{
				if (!EventManager.Instance.IsExistEvent(Event.EndName))
				{
					DoThisEvent(Event, true);
				}
				else
				{
                    DoThisEvent(Event, false);
				}
			}
			else
			{
                DoThisEvent(Event, false);
			}

			EventManager.Instance.OnAddNewTriggerEvent += Instance_OnAddNewTriggerEvent;
			EventManager.Instance.OnUpdateTriggerEvent += Instance_OnUpdateTriggerEvent;
			EventManager.Instance.OnStartTriggerEvent += Instance_OnStartTriggerEvent;
		}

		private void OnDisable()
		{
			EventManager.Instance.OnAddNewTriggerEvent -= Instance_OnAddNewTriggerEvent;
			EventManager.Instance.OnUpdateTriggerEvent -= Instance_OnUpdateTriggerEvent;
			EventManager.Instance.OnStartTriggerEvent -= Instance_OnStartTriggerEvent;


		}

		void Instance_OnAddNewTriggerEvent(string eventName, bool isAuto)
		{
			if (isAuto)
			{
				checkEvent(eventName, isAuto);
			}
			else
			{
				checkEvent(eventName, isAuto);
			}
		}

		void Instance_OnUpdateTriggerEvent(string eventName, bool isAuto)
		{
			if (isAuto)
			{
				checkEvent(eventName, isAuto);
			}
			else
			{
				checkEvent(eventName, isAuto);
			}
		}

		void Instance_OnStartTriggerEvent(string eventName, bool isAuto)
		{
			if (isAuto)
			{
				checkEvent(eventName, isAuto);
			}
			else
			{
				checkEvent(eventName, isAuto);
			}
		}

		private void checkEvent(string eventName, bool auto = false)
		{
			string start = "";
			string end = "";

			start = Event.StartName.Trim().ToLower();
			end = Event.EndName.Trim().ToLower();

			if (start == eventName)
			{
				if (!EventManager.Instance.IsExistEvent(Event.EndName))
				{
					// A non-auto start event is ignored when Start_JustCheckInStart is set,
					// keeping the state from OnEnable. An auto start event always applies.
					if (!auto)
					{
						if (!Event.Start_JustCheckInStart)
						{
							DoThisEvent(Event, true);
						}
					}
					else
					{
						DoThisEvent(Event, true);
					}
				}
			}
			else if (end == eventName)
			{
				// The end event turns the objects off without checking whether the start exists.
				DoThisEvent(Event, false);
			}
		}

		/// <summary>
		/// positive sets each non-null object to GoActive and the other branch sets it to the
		/// inverse; e.g. with GoActive false, the objects are hidden while between start and end.
		/// </summary>
		public void DoThisEvent(EventClass ec, bool positive)
		{
			if (positive)
			{
                for (int i = 0; i < ec.Objects.Length; i++)
				{
					if (ec.Objects[i] != null)
					{
						ec.Objects[i].SetActive(ec.GoActive);
					}
				}
			}
			else
			{
				for (int i = 0; i < ec.Objects.Length; i++)
				{
					if (ec.Objects[i] != null)
					{
						ec.Objects[i].SetActive(!ec.GoActive);
					}
				}
			}

		}

		[System.Serializable]
		public class EventClass
		{
			public string StartName;
			public string EndName;
			public bool Start_JustCheckInStart;
			public GameObject[] Objects;
			public bool GoActive;
		}

	}
}
