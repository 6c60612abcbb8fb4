/// <summary>
/// Fixed UI strings, Persian already shaped for display.
/// </summary>
public static class StaticValues
{
    /// <summary>
    /// Price line in coins; "*" stands for the amount.
    /// </summary>
    public const string Price = "ﻪﮑﺳ *";
}
