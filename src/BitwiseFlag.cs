/// <summary>
/// A set of flags held in the bits of an int.
/// </summary>
public class BitwiseFlag
{
    int _value;

    public static BitwiseFlag FromInt(int value)
    {
        return new BitwiseFlag { _value = value };
    }

    /// <summary>
    /// True when bit i is set.
    /// </summary>
    public bool this[int i]
    {
        get { return (_value & (1 << i)) != 0; }
    }
}
