using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One deck of the event scene (battles, items or recruits) with its three cards. The deck shown
/// is the active one; its cards roll when it first comes alive, and again on a reroll.
/// </summary>
public class CardDeck : MonoBehaviour
{
    private const float FLIP_DURATION = 0.2f;

    public NavigationOption deckNavigation;
    public ButtonCreator card1;
    public ButtonCreator card2;
    public ButtonCreator card3;

    private readonly Dictionary<ButtonCreator, Tween> _flipTweens = new Dictionary<ButtonCreator, Tween>();

    private IEnumerable<ButtonCreator> Cards
    {
        get
        {
            yield return card1;
            yield return card2;
            yield return card3;
        }
    }

    private void Start()
    {
        // On entering the event scene each card rolls from the random state MainManager keeps for
        // it, so the cards of a saved run come back as they were.
        foreach (ButtonCreator card in Cards)
        {
            RollCard(card, true);
        }
    }

    private void OnDestroy()
    {
        foreach (Tween tween in _flipTweens.Values)
        {
            tween.Kill();
        }
    }

    public bool IsActiveDeck()
    {
        return gameObject.activeSelf;
    }

    public int GetRerollCost()
    {
        return MainManager.Instance.GetCurrentRerollCosts();
    }

    /// <summary>
    /// Picks, rerolls and deck changes wait while the reroll prompt asks for an answer.
    /// </summary>
    public bool CanPickCard()
    {
        return !card1.rerollButton.rerollPopout.activeSelf;
    }

    public void ReduceGoldAndReroll(int rerollMultiplier)
    {
        if (!MainManager.Instance.ReduceGold(GetRerollCost() * rerollMultiplier))
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
            return;
        }

        foreach (ButtonCreator card in Cards)
        {
            if (!IsLocked(card))
            {
                RollCard(card, false);
            }
        }
        SaveDataManager.Instance.SaveProgress(false);
    }

    /// <summary>
    /// True when a card worth keeping is on the deck, so a reroll asks first. Locked cards are not
    /// rerolled and don't count.
    /// </summary>
    public bool CheckRareEvent()
    {
        foreach (ButtonCreator card in Cards)
        {
            if (IsLocked(card))
            {
                continue;
            }
            if (card.specialCard != ButtonCreator.SpecialCard.None)
            {
                return true;
            }
            if (card.cardType == ButtonCreator.CardType.Battle && card.eliteLevel > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The buttonNumber of the deck's ambush card, 0 when there is none.
    /// </summary>
    public int GetAmbushCardNumber()
    {
        foreach (ButtonCreator card in Cards)
        {
            if (card.GetComponent<EventButton>().IsAmbushCard())
            {
                return card.buttonNumber;
            }
        }
        return 0;
    }

    /// <summary>
    /// The next roll of each recruit card that will be rerolled gets the veteran chance boost.
    /// </summary>
    public void SetVeteranReroll()
    {
        foreach (ButtonCreator card in Cards)
        {
            if (!IsLocked(card))
            {
                card.isVeteranReroll = true;
            }
        }
    }

    /// <summary>
    /// Called while the picked card finishes its pick (it rolls anew itself afterwards). While
    /// the clan may pick another artifact the event goes on; otherwise it ends and the other
    /// cards roll as normal item cards.
    /// </summary>
    public void RerollAfterArtifactEvent(int buttonNumber)
    {
        if (MainManager.Instance.CanPickAnotherArtifact())
        {
            return;
        }

        EndSpecialEvent(buttonNumber);
    }

    /// <summary>
    /// The champion is chosen: the selection ends and the other cards roll as normal recruits.
    /// </summary>
    public void RerollAfterChampionSelectionEvent(int buttonNumber)
    {
        EndSpecialEvent(buttonNumber);
    }

    private void EndSpecialEvent(int buttonNumber)
    {
        foreach (ButtonCreator card in Cards)
        {
            card.specialEvent = ButtonCreator.SpecialEvent.None;
        }
        foreach (ButtonCreator card in Cards)
        {
            if (card.buttonNumber != buttonNumber && !IsLocked(card))
            {
                RollCard(card, false);
            }
        }
    }

    /// <summary>
    /// Lowers every card but the given one back to its place.
    /// </summary>
    public void ResetAllOtherPositions(int buttonNumber)
    {
        foreach (ButtonCreator card in Cards)
        {
            if (card.buttonNumber != buttonNumber)
            {
                card.GetComponent<EventButton>().ResetPosition();
            }
        }
    }

    /// <summary>
    /// Runs the roll with the card turned to its back; with the flip animation on, the card then
    /// turns over to show the new face. ButtonCreator sets pieces it adds during the roll to face
    /// the same way as the turned card. A card rolled again while turning starts over from its
    /// back.
    /// </summary>
    public void FlipCard(ButtonCreator card, System.Action roll)
    {
        if (SaveDataManager.Instance.playerSettings.cardFlipAnimation != "on")
        {
            roll();
            return;
        }

        if (_flipTweens.TryGetValue(card, out Tween running))
        {
            running.Kill();
            _flipTweens.Remove(card);
        }
        Transform cardTransform = card.transform;
        cardTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        roll();

        float angle = 180f;
        _flipTweens[card] = DOTween.To(() => angle, value =>
            {
                angle = value;
                cardTransform.localRotation = Quaternion.Euler(0f, angle, 0f);
            }, 360f, FLIP_DURATION)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                cardTransform.localRotation = Quaternion.identity;
                _flipTweens.Remove(card);
            });
    }

    private void RollCard(ButtonCreator card, bool firstRoll)
    {
        // The ambush mark belongs to the old roll; the new roll sets it again when it ambushes.
        card.GetComponent<EventButton>().ClearAmbushCard();
        FlipCard(card, () => card.RollEvent(firstRoll));
    }

    private bool IsLocked(ButtonCreator card)
    {
        switch (card.cardType)
        {
            case ButtonCreator.CardType.Item:
                return MainManager.Instance.lockedItems[card.buttonNumber] != null;
            case ButtonCreator.CardType.Recruit:
                return MainManager.Instance.lockedRecruits[card.buttonNumber] != null;
            default:
                return false;
        }
    }
}
