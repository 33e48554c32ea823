/// <summary>
/// The clan's game mode: Glory keeps fallen dwarves, Death loses them, Loot never ends the run.
/// </summary>
public enum Mode
{
    Glory,
    Death,
    Loot
}
