/// <summary>
/// Repair tools; an engine needs one of them. The first is the tutorial's first tool.
/// </summary>
public enum RepairItemType { wrench, workGlove }
