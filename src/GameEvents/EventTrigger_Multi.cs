/*
 * Puts objects in the GoActive state while all start names exist and not all end names exist, and
 * in the inverse state otherwise. Every add or update event recomputes the whole state from
 * EventManager, whatever name arrived.
 */
using UnityEngine;

namespace GameEvents
{
	/// <summary>
	/// Like EventTriggerBetween but every name in StartName (and EndName) must exist; subscriptions
	/// are made once in Start and removed on destroy.
	/// </summary>
	public class EventTrigger_Multi : MonoBehaviour {

		public EventClassMulti Event;




		private void Start()
		{
			// An empty StartName counts as present, because _checkMultiEvent returns true for an
			// empty array. An empty EndName likewise always counts as reached, which keeps the
			// objects off.
			if (_checkMultiEvent(Event.StartName))
			{
				if (!_checkMultiEvent(Event.EndName))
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
		}

		private void OnDestroy()
		{
			EventManager.Instance.OnAddNewTriggerEvent -= Instance_OnAddNewTriggerEvent;
			EventManager.Instance.OnUpdateTriggerEvent -= Instance_OnUpdateTriggerEvent;
		}

		void Instance_OnAddNewTriggerEvent(string eventName, bool isAuto)
		{
			checkEvent(eventName);
		}

		void Instance_OnUpdateTriggerEvent(string eventName, bool isAuto)
		{
			checkEvent(eventName, true);
		}


		private void checkEvent(string eventName, bool update = false)
		{

			// Example: StartName {a,b} and EndName {c}. With a and b present and c absent, the
			// objects get GoActive; once c exists, they get !GoActive.
			if (_checkMultiEvent(Event.StartName))
			{
				if (!_checkMultiEvent(Event.EndName))
				{
                    DoThisEvent(Event, true);
				}
				else
				{
                    DoThisEvent(Event, false);
				}
			}
            else if (_checkMultiEvent(Event.EndName))
            {
                DoThisEvent(Event, false);
            }

            else
            {
                DoThisEvent(Event, false);
			}
		}

		private bool _checkMultiEvent(string[] events)
		{

			for (int i = 0; i < events.Length; i ++)
			{
				// Names are lowercased and trimmed before lookup, and the first missing one
				// returns false.
				if (!EventManager.Instance.IsExistEvent(events[i].ToLower().Trim()))
				{
					return false;
				}
			}

			return true;
		}
		
		public void DoThisEvent(EventClassMulti ec, bool positive)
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
		public class EventClassMulti
		{
			public string[] StartName;
			public string[] EndName;
			public GameObject[] Objects;
			public bool GoActive;
		}
		
	}
}
