using System;
using Platforms.Ui;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The title scene: the game's persistent managers, each on its own object, the tutorial
    /// popout with its confirm and decline buttons, the choice of mode and endless for a new clan,
    /// the clan button, and on the canvas the mobile reference resolutions and the save conflict
    /// dialog.
    /// </summary>
    public static class TitleScene
    {
        public static void Create(Scene scene)
        {
            Build.Add<MainManager>("MainManager");
            Build.Add<SaveDataManager>("SaveDataManager");
            Build.Add<SceneControlManager>("SceneControlManager");
            Build.Add<LocalizationManager>("LocalizationManager");

            SoundManager soundManager = Build.Add<SoundManager>("SoundManager");
            soundManager.musicSource = Build.Add<AudioSource>("Music", soundManager.transform);
            soundManager.musicSource.loop = true;
            soundManager.soundSource = Build.Add<AudioSource>("Sound", soundManager.transform);
            soundManager.menuTheme = Resources.Load<AudioClip>("Music/menu_theme");

            InfoMessageManager infoMessageManager = Build.Add<InfoMessageManager>("InfoMessageManager");
            infoMessageManager.gameObject.AddComponent<Canvas>();
            infoMessageManager.messagePanel = Build.Obj("InfoMessage", infoMessageManager.transform);
            infoMessageManager.messageText = Build.Text("InfoMessageText", infoMessageManager.messagePanel.transform);

            Build.Add<ItemDatabase>("ItemDatabase");
            Build.Add<ItemOrcDatabase>("ItemOrcDatabase");
            Build.Add<ArtifactDatabase>("ArtifactDatabase");
            Build.Add<ItemPassiveDatabase>("ItemPassiveDatabase");
            Build.Add<EnemyDatabase>("EnemyDatabase");
            Build.Add<ItemHelpers>("ItemHelpers");
            Build.Add<DwarfHelpers>("DwarfHelpers");
            Build.Add<RuneCircleManager>("RuneCircleManager");
            Build.Add<SkillTreeManager>("SkillTreeManager");
            Build.Add<ClanManager>("ClanManager");
            Build.Add<QuestManager>("QuestManager");
            Build.Add<SelectableChangeManager>("SelectableChangeManager");
            Build.Add<CursorManager>("CursorManager");

            Build.Add<EventSystem>("EventSystem").gameObject.AddComponent<RewiredStandaloneInputModule>();

            Transform canvas = Build.Add<Canvas>("Canvas").transform;
            Platform.MobileCanvas(canvas);
            GameObject infoTooltip = Build.Obj("InfoTooltip", canvas);
            Build.Text("InfoTooltipText", infoTooltip.transform);

            TutorialPopout popout = Build.Add<TutorialPopout>("TutorialPopout", canvas);
            popout.infoTooltip = infoTooltip;
            Build.Text("TutorialText", popout.transform, "Play the tutorial?");
            // The clan the tutorial begins is new: it takes the choice of mode and endless below.
            Build.Button("ConfirmTutorialButton", popout.transform, popout.ConfirmTutorial, "Yes").onClick.AddListener(() => SaveDataManager.Instance.TakeTitleChoice());
            Build.Button("DeclineTutorialButton", popout.transform, popout.DeclineTutorial, "No");

            // The choice for the next new clan, with the clan tooltip's help texts.
            TooltipClanInfo tooltip = Build.Add<TooltipClanInfo>("TooltipClanInfo", canvas);
            Build.Text("TooltipClanInfoText", tooltip.transform);
            Choice(scene, "ModeButton", canvas, () => SaveDataManager.Instance.SwitchMode(), () => SaveDataManager.Instance.playerSettings.mode.ToString(), tooltip.GenerateModeTooltip, tooltip);
            Choice(scene, "EndlessButton", canvas, () => SaveDataManager.Instance.EndlessOnOff(), () => SaveDataManager.Instance.playerSettings.endless, tooltip.GenerateEternalTooltip, tooltip);

            // The title's way to the clan hall (its leaderboard, skills and runes).
            Build.Button("ClanButton", canvas, () => SceneControlManager.Instance.UnloadAndLoadScene(-1, SceneControlManager.CLAN_ID), "Clan");
        }

        // A button that switches a setting and shows its localized value as its label, from the
        // scene's load on.
        private static void Choice(Scene scene, string name, Transform parent, UnityAction change, Func<string> value, UnityAction help, TooltipClanInfo tooltip)
        {
            TMP_Text label = null;
            UnityAction show = () => label.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", value());
            Button button = Build.Button(name, parent, () =>
            {
                change();
                show();
            }, "");
            label = button.GetComponentInChildren<TMP_Text>();
            Halls.Tooltip(button.gameObject, help, tooltip);

            Action<Scene, LoadSceneMode> shown = null;
            shown = (loaded, mode) =>
            {
                if (loaded == scene)
                {
                    SceneManager.sceneLoaded -= shown;
                    show();
                }
            };
            SceneManager.sceneLoaded += shown;
        }
    }
}
