using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Makes a card of the event scene pickable: a click (or a gamepad submit) takes the card when it
/// may be taken, saves the run and, for a battle, leads into the battle scene. Hovering lifts the
/// card and shows what it offers.
/// </summary>
public class EventButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, ISubmitHandler
{
    private const float LIFT_HEIGHT = 8f;
    private const float LIFT_DURATION = 0.25f;

    public TooltipInfoEventScene tooltipInfo;

    private ButtonCreator _buttonCreator;
    private CardDeck _cardDeck;
    private RectTransform _rectTransform;
    private Vector2 _originalPosition;
    private Tween _liftTween;
    private bool _isAmbushCard;

    private void Awake()
    {
        _buttonCreator = GetComponent<ButtonCreator>();
        _cardDeck = GetComponentInParent<CardDeck>();
        _rectTransform = (RectTransform)transform;
        _originalPosition = _rectTransform.anchoredPosition;
    }

    /// <summary>
    /// The card's battle is an ambush; the mark lasts until the card rolls anew.
    /// </summary>
    public void SetAmbushCard()
    {
        _isAmbushCard = true;
    }

    public void ClearAmbushCard()
    {
        _isAmbushCard = false;
    }

    public bool IsAmbushCard()
    {
        return _isAmbushCard;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            PickCard();
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        PickCard();
    }

    private void PickCard()
    {
        if (!_cardDeck.CanPickCard() || !_buttonCreator.CanClick())
        {
            return;
        }
        if (MainManager.Instance.IsTutorial() && !TutorialManagerEventScene.Instance.ButtonClicked(_buttonCreator.cardType.ToString().ToLower()))
        {
            return;
        }

        // Read before the pick, because the card rolls anew at its end.
        bool isBattle = _buttonCreator.cardType == ButtonCreator.CardType.Battle && _buttonCreator.specialCard != ButtonCreator.SpecialCard.Treasure;
        bool isAmbush = _isAmbushCard;
        _isAmbushCard = false;

        _cardDeck.FlipCard(_buttonCreator, _buttonCreator.ButtonClick);

        bool startsBattle = isBattle && MainManager.Instance.battleChosen;
        if (startsBattle)
        {
            MainManager.Instance.isAmbushBattle = isAmbush;
        }
        SaveDataManager.Instance.SaveProgress(false);

        if (startsBattle)
        {
            MainManager.Instance.UpdateBiome();
            SceneManager.LoadScene(SceneControlManager.BATTLE_ID);
            return;
        }

        // The pointer is still on the card, which now offers something new.
        _buttonCreator.CheckHover();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _liftTween?.Kill();
        _liftTween = _rectTransform.DOAnchorPos(_originalPosition + new Vector2(0f, LIFT_HEIGHT), LIFT_DURATION).SetEase(Ease.InOutQuint);
        _buttonCreator.rerollButton.ResetAllOtherPositions(_buttonCreator.buttonNumber);
        _buttonCreator.PopulateTooltip();
        if (_isAmbushCard)
        {
            tooltipInfo.ShowAmbushInfo();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ResetPosition();
        _buttonCreator.HideTooltip();
        if (_isAmbushCard)
        {
            tooltipInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A gamepad selecting the card prepares the way down into its enemies.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        _buttonCreator.SetupEnemyNavigation();
    }

    private void OnDestroy()
    {
        _liftTween?.Kill();
    }

    public void ResetPosition()
    {
        _liftTween?.Kill();
        _liftTween = _rectTransform.DOAnchorPos(_originalPosition, LIFT_DURATION).SetEase(Ease.InBack);
    }
}
