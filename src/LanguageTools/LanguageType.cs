namespace LanguageTools {
    /// <summary>
    /// Languages the string table lists.
    /// </summary>
    public enum LanguageType { Persian, English }
}
