using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The rune circle scene: the rune tooltip, the hall's RuneCircle with its selling cursor
    /// button, the "SelectedRune" slot that holds a picked-up rune, and the rune inventory of 20
    /// slots (named RuneSlot0 to RuneSlot19).
    /// </summary>
    public static class RuneCircleScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Build.Add<Canvas>("RuneCircleCanvas").transform;

            GameObject tooltipObject = Build.Obj("RuneTooltip", canvas);
            Build.Text("TooltipTitle", tooltipObject.transform);
            Build.Text("TooltipText", tooltipObject.transform);
            TooltipInfoRunes tooltip = tooltipObject.AddComponent<TooltipInfoRunes>();

            RuneCircle runeCircle = Build.Add<RuneCircle>("RuneCircle", canvas);
            runeCircle.tooltip = tooltip;
            Build.Button("SellButton", canvas, runeCircle.SellingCursorOnOff, "Sell");

            GameObject selectedRune = Build.Obj("SelectedRune", canvas);
            selectedRune.AddComponent<Image>();
            selectedRune.AddComponent<UIRuneSlot>();

            UIRuneInventory inventory = Build.Add<UIRuneInventory>("RuneInventory", canvas, false);
            inventory.headlineText = Build.Text("RuneInventoryHeadline", inventory.transform, "Runes");
            inventory.slotPanel = Build.Obj("RuneSlots", inventory.transform).transform;
            inventory.slotPrefab = SlotPrefab();
            inventory.gameObject.SetActive(true);

            // The inventory makes its slots when the scene wakes; they are then named by id.
            System.Action<Scene, LoadSceneMode> nameSlots = null;
            nameSlots = (loaded, mode) =>
            {
                SceneManager.sceneLoaded -= nameSlots;
                foreach (UIRuneSlot slot in inventory.uIRuneSlots)
                {
                    slot.gameObject.name = "RuneSlot" + slot.id;
                }
            };
            SceneManager.sceneLoaded += nameSlots;
        }

        private static GameObject SlotPrefab()
        {
            GameObject prefab = Build.Prefab("RuneSlot");
            prefab.AddComponent<Image>();
            UIRuneSlot slot = prefab.AddComponent<UIRuneSlot>();
            slot.borderImage = Build.Image("RuneSlotBorder", prefab.transform);
            slot.lockImageObject = Build.Image("LockIcon", prefab.transform, Resources.Load<Sprite>("UI/lock")).gameObject;
            return prefab;
        }
    }
}
