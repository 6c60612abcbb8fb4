namespace GameEvents {
	/// <summary>
	/// What an EventTrigger entry does when its event is recorded.
	/// </summary>
	public enum EventTypes { ActivateObjects, Conversation, CustomEvent }
}
