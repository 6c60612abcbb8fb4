/// <summary>
/// Cleaning tools; a dirt spot needs one of them.
/// </summary>
public enum CleanItemType { mop, glassClean }
