/*
 * Shows a save game's title and description, and raises Clicked when its symbol is clicked, for a
 * listener such as the save-conflict resolver.
 */
using System;
using TMPro;
using UnityEngine;

namespace Platforms.Ui
{
    public class MobileSaveGameDisplay : IconButton
    {
        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private TextMeshProUGUI _description;

        public event Action Clicked;

        public void SetTitle(string title)
        {
            _title.text = title;
        }

        public void SetDescription(string description)
        {
            _description.text = description;
        }

        public override void SymbolClicked()
        {
            Clicked?.Invoke();
        }
    }
}
