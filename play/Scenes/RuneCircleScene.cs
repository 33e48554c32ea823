using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The rune circle scene: the rune tooltip, the hall's RuneCircle with its selling cursor
    /// button, the "SelectedRune" slot that holds a picked-up rune, and the rune inventory of 20
    /// slots (named RuneSlot0 to RuneSlot19); the paths of Stamina and Strength, an empty slot,
    /// its upgrade button, a buy button and the Paladin seal, each showing its tooltip on hover;
    /// the close button, the navigation panel and the halls map.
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

            RuneArm stamina = Arm("PathOfStamina", canvas, RuneArmProperty.Stamina, 0, 1);
            RuneArm strength = Arm("PathOfStrength", canvas, RuneArmProperty.Strength, 2, 3);

            // The circle's slots, paths, buy buttons and profession seals have no script in src:
            // hovering one shows its tooltip with the values laid out for it.
            Halls.AddTrigger(stamina.gameObject, EventTriggerType.PointerEnter, () => tooltip.GenerateTooltipRuneArm(stamina.property, stamina.GetInvestedPoints(), 10, 0.5f));
            Halls.AddTrigger(stamina.gameObject, EventTriggerType.PointerExit, () => tooltip.gameObject.SetActive(false));
            Halls.InfoIcon("EmptyRuneSlot", canvas, () => tooltip.GenerateTooltipEmpty(3, stamina, 1, RuneType.Offensive, SlotPoints(1), 15), tooltip);
            Halls.InfoIcon("UpgradeButton", canvas, () => tooltip.GenerateTooltipUpgradeButton(3, stamina, 1, RuneType.Offensive, SlotPoints(1), 15), tooltip);
            Halls.InfoIcon("BuyRuneButton", canvas, () => tooltip.GenerateTooltipBuyRune(RuneType.Offensive, 1, false, 40), tooltip);
            Halls.InfoIcon("PaladinSeal", canvas, () => tooltip.GenerateTooltipAdvancedProfession(Profession.Paladin,
                RuneCircleManager.Instance.unlockedAdvancedProfessions.Contains(Profession.Paladin) ? 1 : 0, 50, stamina, strength), tooltip);

            IconGemClose close = Build.Add<IconGemClose>("CloseButton", canvas);
            close.targetGraphic = close.gameObject.AddComponent<Image>();
            close.tooltip = Build.Add<TooltipBase>("RuneCircleTooltip", canvas);
            Build.Text("RuneCircleTooltipText", close.tooltip.transform);
            Halls.Navigation(scene, canvas);
            Halls.Map(canvas);

            // The inventory makes its slots when the scene wakes; they are then named by id.
            System.Action<Scene, LoadSceneMode> nameSlots = null;
            nameSlots = (loaded, mode) =>
            {
                if (loaded != scene)
                {
                    return;
                }
                SceneManager.sceneLoaded -= nameSlots;
                foreach (UIRuneSlot slot in inventory.uIRuneSlots)
                {
                    slot.gameObject.name = "RuneSlot" + slot.id;
                }
            };
            SceneManager.sceneLoaded += nameSlots;
        }

        private static RuneArm Arm(string name, Transform parent, RuneArmProperty property, params int[] slotIds)
        {
            RuneArm arm = Build.Add<RuneArm>(name, parent);
            arm.property = property;
            arm.slotIds.AddRange(slotIds);
            return arm;
        }

        private static int SlotPoints(int slotId)
        {
            RuneCircleManager.Instance.slotPoints.TryGetValue(slotId, out int points);
            return points;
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
