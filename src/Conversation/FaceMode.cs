namespace Conversation
{
    /// <summary>
    /// Faces an avatar can show.
    /// </summary>
    public enum FaceMode { Normal, Happy, Sad, Angry }
}
