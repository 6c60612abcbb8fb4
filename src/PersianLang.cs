using ArabicSupport;

/// <summary>
/// Shapes Persian text for display. Made on first use, as it holds no scene state.
/// </summary>
public class PersianLang
{
    static PersianLang _refrence;
    public static PersianLang Instance
    {
        get
        {
            if (_refrence == null)
                _refrence = new PersianLang();
            return _refrence;
        }
    }

    public string GetText(string text)
    {
        return ArabicFixer.Fix(text);
    }
}
