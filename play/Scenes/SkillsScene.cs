using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The skills scene: the skill tree with the clan's gems and free points, the buy, reset, back
    /// and halls buttons, and the reset popout with its confirm button.
    /// </summary>
    public static class SkillsScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Build.Add<Canvas>("SkillsCanvas").transform;

            SkillTree skillTree = Build.Add<SkillTree>("SkillTree", canvas);
            skillTree.gemsText = Build.Text("GemsText", skillTree.transform);
            skillTree.skillPointsText = Build.Text("SkillPointsText", skillTree.transform);

            ButtonsSkills buttons = Build.Add<ButtonsSkills>("SkillButtons", canvas);
            Build.Button("BuyButton", buttons.transform, buttons.BuyButton, "Buy").gameObject.AddComponent<BuyButtonSkills>();
            Build.Button("ResetButton", buttons.transform, buttons.ResetButton, "Reset").gameObject.AddComponent<ResetButtonSkills>();
            Build.Button("BackButton", buttons.transform, buttons.BackButton, "Back");
            Build.Button("HallsButton", buttons.transform, null, "Halls").gameObject.AddComponent<HallsButtonSkills>();

            buttons.resetPopout = Build.Obj("ResetPopout", canvas, false);
            Build.Button("ConfirmResetButton", buttons.resetPopout.transform, buttons.ConfirmReset, "Reset");
        }
    }
}
