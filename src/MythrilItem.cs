using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A piece of mythril on a card or in the loot: its rarity colour and amount, with the forge
/// tooltip on hover. The spawner sets rarity, amount and tooltipInfoForge right after
/// instantiating, so the display is filled in Start.
/// </summary>
public class MythrilItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string rarity;
    public int amount;
    public TooltipInfoForge tooltipInfoForge;

    public Image mythrilImage;
    public TMP_Text amountText;

    private void Start()
    {
        // Named after its card and rarity, so each piece can be told apart (one piece per rarity).
        ButtonCreator card = GetComponentInParent<ButtonCreator>();
        gameObject.name = (card != null ? card.name : "") + "Mythril" + char.ToUpper(rarity[0]) + rarity.Substring(1);
        mythrilImage.color = ItemHelpers.Instance.GetRarityColor(rarity);
        amountText.text = "x" + amount;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        tooltipInfoForge.ShowMythrilInfo(rarity, amount);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltipInfoForge.gameObject.SetActive(false);
    }
}
