/*
 * Shows one icon for each active debuff of a DwarfCombat by listening to its status handler's
 * applied and removed events. Sprites come from the debuff_symbols sheet, indexed through
 * DwarfDatabase.DEBUFF_SPRITE_NUM. Debuffs without an entry there get no icon.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BattleDebuffPanel : MonoBehaviour
{
	public GameObject battleDebuffIconPrefab;

	public DwarfCombat dwarfCombat;

	private Dictionary<StatusHandler.Debuff, GameObject> _debuffIcons = new Dictionary<StatusHandler.Debuff, GameObject>();

	private Sprite[] _debuffSprites;

	private void Awake()
	{
		_debuffSprites = Resources.LoadAll<Sprite>("icons_ui/debuff_symbols");
	}

	private void Start()
	{
		StartCoroutine(SubscribeDelayed());
	}

	/// <summary>
	/// Waits three frames before subscribing, so that DwarfCombat.Start has created the
	/// statusHandler by then.
	/// </summary>
	private IEnumerator SubscribeDelayed()
	{
		yield return null;
		yield return null;
		yield return null;
		dwarfCombat.statusHandler.OnDebuffApplied += DebuffApplied;
		dwarfCombat.statusHandler.OnDebuffRemoved += DebuffRemoved;
	}

	public void DebuffApplied(object sender, DebuffEventArgs e)
	{
		// The dictionary holds at most one icon per debuff, so applying the same debuff again adds
		// nothing.
		if (DwarfDatabase.DEBUFF_SPRITE_NUM.ContainsKey(e.debuff) && !_debuffIcons.ContainsKey(e.debuff))
		{
			GameObject icon = Object.Instantiate(battleDebuffIconPrefab, transform);
			icon.GetComponent<SpriteRenderer>().sprite = _debuffSprites[DwarfDatabase.DEBUFF_SPRITE_NUM[e.debuff]];
			_debuffIcons.Add(e.debuff, icon);
		}
	}

	public void DebuffRemoved(object sender, DebuffEventArgs e)
	{
		if (DwarfDatabase.DEBUFF_SPRITE_NUM.ContainsKey(e.debuff) && _debuffIcons.ContainsKey(e.debuff))
		{
			// Removing the key as well lets a later application of this debuff create a fresh
			// icon.
			Object.Destroy(_debuffIcons[e.debuff]);
			_debuffIcons.Remove(e.debuff);
		}
	}
}
