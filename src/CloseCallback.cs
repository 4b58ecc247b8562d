/// <summary>
/// Told of each item a move of flagged items has handed over (see Inventory.MoveFlaggedTo).
/// </summary>
public delegate void CloseCallback(Item item);
