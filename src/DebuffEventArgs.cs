/*
 * Pairs a StatusHandler debuff with a StatusEffect so both can travel as one EventArgs.
 */
using System;

public class DebuffEventArgs : EventArgs
{
    public StatusHandler.Debuff debuff;
    public StatusEffect effect;

    public DebuffEventArgs(StatusHandler.Debuff debuff, StatusEffect effect)
    {
        this.debuff = debuff;
        this.effect = effect;
    }
}
