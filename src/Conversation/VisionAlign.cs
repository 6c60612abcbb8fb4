namespace Conversation
{
    /// <summary>
    /// Side of the screen a dialogue line is shown on.
    /// </summary>
    public enum VisionAlign { Right, Left }
}
