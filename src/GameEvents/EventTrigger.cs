/*
 * Applies story reactions for one scene object: each entry names an event and either switches
 * objects on or off, plays a conversation or runs a custom action. On Start, entries whose event
 * is already recorded run at once, and object entries whose event is not yet recorded are set to
 * the opposite of their target state. It then listens to EventManager's add and update
 * notifications, not its start notification, and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;


namespace GameEvents {
	public class EventTrigger : MonoBehaviour {

		public EventClass[] Events;


		void Start() {
			for (var i = 0; i < Events.Length; i++) {
				if (EventManager.Instance.IsExistEvent(Events[i].Name)) {
					DoThisEvent(Events[i]);
				}
				else {
					// This puts objects in their pre-event state: an entry with GoActive true
					// hides its objects until the event arrives.
					if (Events[i].Type == EventTypes.ActivateObjects) {
						for (var g = 0; g < Events[i].Objects.Length; g++) {
							if (Events[i].Objects[g] != null) {
								Events[i].Objects[g].SetActive(!Events[i].GoActive);
							}
						}
					}
				}
			}

			EventManager.Instance.OnAddNewTriggerEvent += Instance_OnAddNewTriggerEvent;
			EventManager.Instance.OnUpdateTriggerEvent += Instance_OnUpdateTriggerEvent;
		}


		private void OnDestroy() {
			EventManager.Instance.OnAddNewTriggerEvent -= Instance_OnAddNewTriggerEvent;
			EventManager.Instance.OnUpdateTriggerEvent -= Instance_OnUpdateTriggerEvent;
		}

		private void Instance_OnAddNewTriggerEvent(string eventName, bool isAuto) {
			checkEvent(eventName, false);
		}

		private void Instance_OnUpdateTriggerEvent(string eventName, bool isAuto) {
			checkEvent(eventName, true);
		}

		/// <summary>
		/// Every entry with a matching name runs, and for repeats only entries with EvenInUpdate
		/// do.
		/// </summary>
		private void checkEvent(string eventName, bool update = false) {
			string name = "";
			for (var i = 0; i < Events.Length; i++) {
				name = Events[i].Name.Trim().ToLower();
				bool runs = false;
				if (update) {
					runs = Events[i].EvenInUpdate;
				}
				else {
					runs = true;
				}
				if (runs && name == eventName) {
					DoThisEvent(Events[i]);
				}
			}
		}

		public void DoThisEvent(EventClass ec) {
			switch (ec.Type) {
				case EventTypes.ActivateObjects:
					for (var i = 0; i < ec.Objects.Length; i++) {
						if (ec.Objects[i] != null) {
							ec.Objects[i].SetActive(ec.GoActive);
						}
					}
					break;
				case EventTypes.Conversation:
					Story_GamePlay.Instance.PlayConversation(ec.Conversation);
					break;
				case EventTypes.CustomEvent:
					ec.CustomEvent.Invoke();
					break;
			}
		}

		[System.Serializable]
		public class EventClass {
			public string Name;
			public bool EvenInUpdate;
			public EventTypes Type;
			public GameObject[] Objects; //Elements witch we want to Show/hide
			public bool GoActive; //true/false state
			public Conversation.ConversationData Conversation;
			public UnityEvent CustomEvent;
		}
	}
}
