using Platforms.Ui;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The title scene: the game's persistent managers, each on its own object, the tutorial
    /// popout with its confirm and decline buttons, the clan button, and on the canvas the mobile
    /// reference resolutions and the save conflict dialog.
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
            Build.Button("ConfirmTutorialButton", popout.transform, popout.ConfirmTutorial, "Yes");
            Build.Button("DeclineTutorialButton", popout.transform, popout.DeclineTutorial, "No");

            // The title's way to the clan hall (its leaderboard, skills and runes).
            Build.Button("ClanButton", canvas, () => SceneControlManager.Instance.UnloadAndLoadScene(-1, SceneControlManager.CLAN_ID), "Clan");
        }
    }
}
