/*
 * Gives a troll two sounds and a repeating battlecry. On Start it loads the battlecry and death
 * clips, caches the ExtraAudio child's source, builds a RangedCombat helper, and tunes the
 * battlecry delay and fear chance by raid level and level. FixedUpdate fires a battlecry for
 * living trolls holding the "Battlecry" special item once the timer passes. Each battlecry
 * independently fears opponents and triggers Nightmare at most once.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrollCombat : DwarfCombat
{
    protected float _battlecryDelay = 10.0f;
    protected float _battlecryChance = 0.25f;
    protected AudioClip _clipBattlecry;
    protected AudioClip _clipTrollDeath;

    public AudioSource extraAudio;

    protected override void Start()
    {
        base.Start();

        _clipBattlecry = Resources.Load("Sounds/troll_battlecry") as AudioClip;
        extraAudio = transform.Find("ExtraAudio").GetComponent<AudioSource>();
        extraAudio.volume = SoundManager.Instance.soundVolume;

        _rangedCombat = ScriptableObject.CreateInstance("RangedCombat") as RangedCombat;
        _rangedCombat.Init(this, _bodyAnimator);

        _clipTrollDeath = Resources.Load("Sounds/troll_death") as AudioClip;

        // Both checks can apply. The level check comes second, so above level 349 it overrides the
        // raid values.
        if (MainManager.Instance.raidLevel > 1)
        {
            _battlecryDelay = 8f;
            _battlecryChance = 0.30f;
        }
        if (MainManager.Instance.level > 349)
        {
            _battlecryDelay = 12f;
            _battlecryChance = 0.20f;
        }
        // The first battlecry comes a fixed delay after Start, and only later ones get random
        // jitter.
        _combatTimer = Time.time + _battlecryDelay;
    }

    protected float _combatTimer;
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // base.FixedUpdate runs even for a dead troll, but the battlecry logic does not.
        if (dwarfStats.isDead)
            return;

        if (dwarfStats.specialItems.Contains("Battlecry"))
        {
            if (Time.time > _combatTimer)
            {
                Battlecry();
                // With a 10 second delay, the next battlecry falls 10 to 14 seconds later.
                _combatTimer = Time.time + _battlecryDelay + Random.Range(0f, 4f);
            }
        }
    }

    protected void Battlecry()
    {
        extraAudio.clip = _clipBattlecry;
        extraAudio.pitch = Random.Range(0.8f, 1.0f);
        extraAudio.Play();

        List<DwarfCombat> combatants = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).teamMembersCombat;
        bool nightmareTriggered = false;
        foreach (DwarfCombat combatant in combatants)
        {
            // Each opponent rolls on its own, so with a 0.25 chance about a quarter of them are
            // feared per battlecry.
            if (Random.Range(0f, 1f) < _battlecryChance)
            {
                combatant.statusHandler.ApplyDebuff(
                    StatusHandler.Debuff.Feared,
                    30.0f,
                    this
                );
                // Nightmare fires at most once per battlecry, on the first newly feared opponent
                // whose Feared stacks reach three.
                if (!nightmareTriggered && (combatant.statusHandler.CheckDebuffStacks(StatusHandler.Debuff.Feared) >= 3))
                {
                    nightmareTriggered = true;
                    _rangedCombat.Nightmare();
                }
            }
        }
    }

    public override void PlayDeathSound()
    {
        // Uses attackAudio rather than extraAudio, with a lower pitch range of 0.6 to 0.8.
        attackAudio.clip = _clipTrollDeath;
        attackAudio.pitch = Random.Range(0.6f, 0.8f);
        attackAudio.Play();
    }
}
