using Common.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One enemy squad on a battle card: the enemy's name and the squad size, with the enemy tooltip
/// on hover.
/// </summary>
public class UIEnemy : RewiredSelectable
{
    public TMP_Text nameText;
    public TMP_Text amountText;
    public Image enemyImage;

    [UnityEngine.HideInInspector]
    public int enemyAmount;

    [UnityEngine.HideInInspector]
    public Dwarf dwarf;

    private bool _showsTooltip;

    /// <summary>
    /// The card sets enemyAmount and adds this widget to its list before calling this.
    /// </summary>
    public void UpdateDwarf(Dwarf newDwarf)
    {
        dwarf = newDwarf;
        // Named after its card and place in the squad list, so each squad can be told apart.
        ButtonCreator card = GetComponentInParent<ButtonCreator>();
        gameObject.name = card.name + "Enemy" + (card.uIEnemys.IndexOf(this) + 1);
        nameText.text = GetLocalizedName(dwarf.name);
        amountText.text = "x" + enemyAmount;
        enemyImage.sprite = dwarf.GetSpriteFromName("Body");
    }

    /// <summary>
    /// Two-word names (champions, bodyguards …) are localized word by word, as the enemy tooltip
    /// does.
    /// </summary>
    private static string GetLocalizedName(string enemyName)
    {
        string[] words = enemyName.Split(' ', 2);
        string localized = LocalizationManager.Instance.GetLocalizedString("Orcs", words[0]);
        if (words.Length > 1)
        {
            localized += " " + LocalizationManager.Instance.GetLocalizedString("Orcs", words[1]);
        }
        return localized;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        FindableManager.Singleton.GetFindable<TooltipEnemy>().GenerateTooltip(dwarf);
        _showsTooltip = true;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        HideTooltip();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // A squad that disappears (reroll, deck switch) gets no pointer exit.
        HideTooltip();
    }

    private void HideTooltip()
    {
        if (!_showsTooltip)
        {
            return;
        }

        FindableManager.Singleton.GetFindable<TooltipEnemy>().gameObject.SetActive(false);
        _showsTooltip = false;
    }
}
