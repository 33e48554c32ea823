/*
 * Reward icon whose Awake loads the artifact named by rewardItemTitle, marks its rarity as
 * "random", shows its icon and gives it to the item tooltip on hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using Common.UI;

public class RewardPreview : RewiredSelectable, IPointerEnterHandler, IPointerExitHandler
{

    public TooltipItem tooltip;
    public string rewardItemTitle;

    private Item _rewardItem;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // rewardItemTitle must name an existing artifact; if GetArtifact returns null, the next
        // line throws.
        _rewardItem = ArtifactDatabase.Instance.GetArtifact(rewardItemTitle);
        _rewardItem.rarity = "random";
        GetComponent<Image>().sprite = _rewardItem.icon;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // The tooltip gets the item whose rarity was set to "random" in Awake.
        tooltip.GenerateTooltip(_rewardItem);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        //Shouldn't be clickable
    }
}
