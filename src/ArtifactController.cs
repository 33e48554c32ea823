/*
 * Holds up to two equipped artifact items and briefly shows an outlined icon when one of them
 * fires. CheckArtifacts tries slot 1 and then slot 2 through UseArtifact. UseArtifact spends a
 * matching "Use" token from the dwarf's specialItems according to the item's battleUses, records
 * the use in specialItemsUsed, and recolours and shows the renderer. Update hides the renderer two
 * seconds later. All lookups match artifacts by title, and the renderer works on its own material
 * copy, which is made in Start and destroyed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactController : MonoBehaviour
{
	[HideInInspector]
	public Item artifact1;

	[HideInInspector]
	public Item artifact2;

	[HideInInspector]
	public int artifact1Count;

	[HideInInspector]
	public int artifact2Count;

	private static float _displayTime = 2f;

	private SpriteRenderer _renderer;

	private float _activeTimer;

	private void Awake()
	{
		_renderer = GetComponent<SpriteRenderer>();
	}

	private void Start()
	{
		// Gives this renderer its own material copy, so the outline colour changes below touch
		// only this icon.
		_renderer.material = Object.Instantiate(_renderer.sharedMaterial);
		_renderer.material.SetColor("_OutlineColor", Color.yellow);
		_renderer.material.SetVector("_SpriteSize", new Vector2(32f, 32f));
		_renderer.enabled = false;
		artifact1Count = 0;
		artifact2Count = 0;
	}

	private void OnDestroy()
	{
		Destroy(_renderer.material);
	}

	/// <summary>
	/// Slot 1 wins when both slots carry the same title; an unmatched name gives 0.
	/// </summary>
	public int GetArtifactActivationCount(string artifactName)
	{
		if (artifact1?.title == artifactName)
		{
			return artifact1Count;
		}
		if (artifact2?.title == artifactName)
		{
			return artifact2Count;
		}
		return 0;
	}

	public Item GetArtifact(string artifactName)
	{
		if (artifact1?.title == artifactName)
		{
			return artifact1;
		}
		if (artifact2?.title == artifactName)
		{
			return artifact2;
		}
		return null;
	}

	private void Update()
	{
		if (Time.time > _activeTimer && _renderer.enabled)
		{
			_renderer.enabled = false;
		}
	}

	public bool IsActive()
	{
		return _renderer.enabled;
	}

	public void SetArtifact1(Item item)
	{
		artifact1 = item;
	}

	public void SetArtifact2(Item item)
	{
		artifact2 = item;
	}

	public bool HasArtifact(string artifactName)
	{
		if (!(artifactName == artifact1?.title))
		{
			return artifactName == artifact2?.title;
		}
		return true;
	}

	/// <summary>
	/// If slot 1 matches but has no token left, slot 2 is tried next, so at most one slot's counter
	/// rises per call.
	/// </summary>
	public bool CheckArtifacts(string artifactName, DwarfStats dwarfStats)
	{
		if (UseArtifact(artifact1, artifactName, dwarfStats))
		{
			artifact1Count++;
			return true;
		}
		if (UseArtifact(artifact2, artifactName, dwarfStats))
		{
			artifact2Count++;
			return true;
		}
		return false;
	}

	public int GetMaxUsageForArtifact(string artifactName)
	{
		if (artifact1?.title == artifactName)
		{
			return artifact1.specialStats["battleUses"];
		}
		if (artifact2?.title == artifactName)
		{
			return artifact2.specialStats["battleUses"];
		}
		return 0;
	}

	private void AddUsedItem(DwarfStats dwarfStats, string artifactName, int usageAmount = 1)
	{
		// Adds usageAmount to an existing entry, or starts a new entry at that amount.
		if (dwarfStats.specialItemsUsed.ContainsKey(artifactName))
		{
			dwarfStats.specialItemsUsed[artifactName] += usageAmount;
		}
		else
		{
			dwarfStats.specialItemsUsed.Add(artifactName, usageAmount);
		}
	}

	private bool UseArtifact(Item artifact, string artifactName, DwarfStats dwarfStats)
	{
		if (artifact == null)
		{
			return false;
		}
		if (artifactName != artifact.title)
		{
			return false;
		}
		bool used = false;
		int useNumber = 0;
		// With battleUses 1, the single "<name> Use" token is spent. Above 1, numbered tokens are
		// searched from lowest to highest: with 3 uses and token 1 already gone, "<name> 2 Use" is
		// removed, recorded as "<name> 2", and sets useNumber to 2. A value of 0 or below counts
		// as usable with no token.
		if (artifact.specialStats["battleUses"] == 1)
		{
			if (dwarfStats.specialItems.Contains(artifactName + " Use"))
			{
				dwarfStats.specialItems.Remove(artifactName + " Use");
				AddUsedItem(dwarfStats, artifactName);
				used = true;
			}
		}
		else if (artifact.specialStats["battleUses"] > 1)
		{
			for (int i = 1; i < artifact.specialStats["battleUses"] + 1; i++)
			{
				if (dwarfStats.specialItems.Contains(artifactName + " " + i.ToString() + " Use"))
				{
					dwarfStats.specialItems.Remove(artifactName + " " + i.ToString() + " Use");
					AddUsedItem(dwarfStats, artifactName + " " + i.ToString());
					useNumber = i;
					used = true;
					break;
				}
			}
		}
		else
		{
			used = true;
		}
		if (used)
		{
			// The outline colour follows the token number: 1, 4, ... orange; 2, 5, ... red; 3, 6,
			// ... and single-use or unlimited (useNumber 0) yellow.
			switch (useNumber % 3)
			{
			case 2:
				_renderer.material.SetColor("_OutlineColor", Color.red);
				break;
			case 1:
				_renderer.material.SetColor("_OutlineColor", new Color(1f, 0.64705884f, 0f));
				break;
			default:
				_renderer.material.SetColor("_OutlineColor", Color.yellow);
				break;
			}
			_renderer.sprite = artifact.icon;
			_renderer.enabled = true;
			// Update disables the renderer once Time.time passes this point.
			_activeTimer = Time.time + _displayTime;
		}
		return used;
	}
}
