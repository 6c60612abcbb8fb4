namespace LanguageTools {
    /// <summary>
    /// Groups of word tags in the string table.
    /// </summary>
    public enum CategoryType { UI, Conversation }
}
