using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Common.UI
{
    /// <summary>
    /// A Selectable that a gamepad can confirm through Rewired: while it is the selected object,
    /// the submit action calls SymbolClicked, the same path a mouse click takes in subclasses.
    /// </summary>
    public class RewiredSelectable : Selectable
    {
        private const int PLAYER_ID = 0;
        private const string SUBMIT_ACTION = "UISubmit";

        protected virtual void Update()
        {
            if (EventSystem.current == null || EventSystem.current.currentSelectedGameObject != gameObject)
            {
                return;
            }

            if (IsInteractable() && ReInput.players.GetPlayer(PLAYER_ID).GetButtonDown(SUBMIT_ACTION))
            {
                SymbolClicked();
            }
        }

        public virtual void SymbolClicked()
        {
        }
    }
}
