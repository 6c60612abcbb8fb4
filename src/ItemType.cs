/// <summary>
/// Parcel kinds of the delivery and inspection games; none is an empty hand.
/// </summary>
public enum ItemType { none, type1, type2, type3, unknown, suspicious }
