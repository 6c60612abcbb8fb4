/// <summary>
/// Laundry stations an order asks for; none marks an empty order slot.
/// </summary>
public enum LaundryActionType { none, wash, dry, iron }
