/// <summary>
/// Player voice lines, picked by PlayerAudio.
/// </summary>
public enum AudioDialogueType { placeAdded, placeRemoved }
