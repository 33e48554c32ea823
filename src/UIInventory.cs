/// <summary>
/// The clan's inventory as the halls show it: remembers the inventory slot last picked, so a
/// gamepad moving down from a hall's controls returns to it.
/// </summary>
public class UIInventory
{
    public static int LastSelectedInventorySlotId = 0;
}
