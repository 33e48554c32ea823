using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// One run of the game: registers the scenes, loads the title scene and carries out the typed
    /// commands, each followed by a frame, answering with what the game logged.
    /// </summary>
    public class GameSession
    {
        /// <summary>
        /// Set only by Quit. Once true, every later line is answered with an empty string and runs
        /// no frame.
        /// </summary>
        public bool Ended { get; private set; }

        // Set before Start by the start arguments: the device the game runs on (its screen size
        // too), and whether the Save Game Free example scene opens instead of the title.
        public RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public Vector2Int ScreenSize = new Vector2Int(1920, 1080);
        public bool SaveGameExample;

        public void Start()
        {
            // The runtime is reset before the platform is set and the scenes are registered, so
            // each session starts from the game's assembly (the one MainManager is in) with
            // nothing kept from a former run.
            Runtime.Reset(typeof(MainManager).Assembly);
            Runtime.SetPlatform(Platform, ScreenSize.x, ScreenSize.y);
            Scenes.RegisterAll();
            if (SaveGameExample)
            {
                SceneManager.LoadScene(SaveGameExampleScene.NAME);
            }
            else
            {
                SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
            }
            // SceneManager.LoadScene takes effect on the following frame, so one frame runs here
            // before the first command looks for the scene's objects.
            Runtime.Frame();
        }

        /// <summary>
        /// Runs one typed line and returns the command's own lines, then one "log: " line per
        /// message the game logged meanwhile. A failed lookup or parse prints a message and runs no
        /// frame.
        /// </summary>
        public string Execute(string line)
        {
            StringBuilder output = new StringBuilder();
            string trimmed = line.Trim();
            if (trimmed.Length == 0 || Ended)
            {
                return "";
            }

            // Only the first space splits, so the argument keeps its inner spaces: "click
            // SkillsButton right" gives "click" and "SkillsButton right".
            string[] parts = trimmed.Split(new[] { ' ' }, 2);
            string command = parts[0].ToLowerInvariant();
            string argument = parts.Length > 1 ? parts[1].Trim() : "";

            switch (command)
            {
                case "show":
                    Show(argument, output);
                    Runtime.Frame();
                    break;
                case "click":
                    // A last word "right" clicks with the right button; a KeyCode name is held
                    // during the click.
                    PointerEventData.InputButton button = PointerEventData.InputButton.Left;
                    // A trailing word is a modifier only when the whole argument names no active
                    // object, so an object whose own name ends in " right" is still clicked with
                    // the left button. "right" must be lower case; KeyCode names match in any
                    // case.
                    int lastSpace = argument.LastIndexOf(' ');
                    string modifier = lastSpace > 0 && Find(argument) == null ? argument.Substring(lastSpace + 1) : "";
                    if (modifier == "right")
                    {
                        button = PointerEventData.InputButton.Right;
                        argument = argument.Substring(0, lastSpace);
                    }
                    else if (Enum.GetNames(typeof(KeyCode)).Contains(modifier, StringComparer.OrdinalIgnoreCase))
                    {
                        // The key is pressed before the pointer events, so the click sees it held.
                        Runtime.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), modifier, true));
                        argument = argument.Substring(0, lastSpace);
                    }
                    if (Pointer(argument, output, true, true, button))
                    {
                        Runtime.Frame();
                    }
                    break;
                case "hover":
                    // Hover sends only enter events and leave only exit events. Neither clicks.
                    if (Pointer(argument, output, true, false))
                    {
                        Runtime.Frame();
                    }
                    break;
                case "leave":
                    if (Pointer(argument, output, false, false))
                    {
                        Runtime.Frame();
                    }
                    break;
                case "key":
                    // Enum.TryParse also accepts a number, which is taken as a KeyCode value.
                    if (Enum.TryParse(argument, true, out KeyCode key))
                    {
                        Runtime.PressKey(key);
                        Runtime.Frame();
                    }
                    else
                    {
                        output.AppendLine("no such key: " + argument);
                    }
                    break;
                case "press":
                    Press(argument, output);
                    break;
                case "type":
                    Type(argument, output);
                    break;
                case "wait":
                    // The invariant culture reads "0.5" the same under any system locale.
                    if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        Runtime.RunFor(seconds);
                    }
                    else
                    {
                        output.AppendLine("wait takes seconds: " + argument);
                    }
                    break;
                case "scene":
                    foreach (Scene scene in Runtime.LoadedScenes())
                    {
                        output.AppendLine(scene.name + (scene == SceneManager.GetActiveScene() ? " (active)" : ""));
                    }
                    Runtime.Frame();
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    output.AppendLine("unknown command: " + command);
                    break;
            }

            // The game may ask to quit during a command. The session then ends as if "quit" had
            // been typed, and later lines are ignored.
            if (Runtime.QuitRequested && !Ended)
            {
                Quit();
            }

            // The log is taken after the quit check, so messages logged while quitting still reach
            // this output.
            foreach (string logged in Runtime.TakeLog())
            {
                output.AppendLine("log: " + logged);
            }
            return output.ToString();
        }

        public void Quit()
        {
            Runtime.Quit();
            Ended = true;
        }

        /// <summary>
        /// Only objects active in the hierarchy count. When several share the name, the first the
        /// runtime lists wins. Returns null when none matches.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Runtime.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        // "hover NAME LINK" points at the link of that id in NAME's text (a stat row).
        private static bool Pointer(string name, StringBuilder output, bool enter, bool click, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            // Pending Start calls run first, so objects made by the last command have started
            // before they get pointer events.
            Runtime.RunPendingStarts();
            GameObject target = Find(name);
            string link = null;
            // The whole argument is tried as a name first. Only when nothing has that name is it
            // split at the first space into object and link id, so names with spaces still work.
            if (target == null && name.Contains(' '))
            {
                string[] parts = name.Split(new[] { ' ' }, 2);
                target = Find(parts[0]);
                link = parts[1];
            }
            if (target == null)
            {
                output.AppendLine("no active object named " + name);
                return false;
            }
            Runtime.PointAt(enter ? target : null, link, click);

            PointerEventData data = new PointerEventData(EventSystem.current) { button = button, pointerEnter = target };
            // The chain runs from the target up to its root. Enter and exit go to every object in
            // it separately, while down, up and click below bubble to the first handler.
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }

            if (enter)
            {
                foreach (GameObject go in chain)
                {
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                }
            }
            else
            {
                // fullyExited marks that the pointer left the whole chain rather than moving onto
                // a child.
                data.fullyExited = true;
                foreach (GameObject go in chain)
                {
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                }
            }

            if (click)
            {
                // pointerPress keeps the object that handled the down, or null if none did. Down,
                // up and click go in that order, and the click is sent even when nothing took the
                // down.
                data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
                data.pointerClick = target;
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
            }
            return true;
        }

        // "press ACTION -1" presses an axis action on its negative side.
        private static void Press(string action, StringBuilder output)
        {
            int id;
            float value = 1f;
            string[] parts = action.Split(' ', 2);
            // A second word is the value only when it parses as a number; otherwise the whole
            // argument stays the action name. Without a second word the value is 1.
            if (parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                action = parts[0];
            }
            string name = action;
            // A number is used as the action id as typed. A name is looked up, in any case, among
            // the public static fields of RewiredConsts.Action, and the field's own spelling is
            // passed on.
            if (!int.TryParse(action, out id))
            {
                FieldInfo field = typeof(RewiredConsts.Action).GetField(action, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (field == null)
                {
                    output.AppendLine("no such action: " + action);
                    return;
                }
                id = (int)field.GetValue(null);
                name = field.Name;
            }
            Runtime.PressAction(id, name, value);
            Runtime.Frame();
        }

        private static void Type(string argument, StringBuilder output)
        {
            // The first word is the object and the rest is the text, spaces included. "type NAME"
            // alone clears the field.
            string[] parts = argument.Split(new[] { ' ' }, 2);
            Runtime.RunPendingStarts();
            GameObject target = Find(parts[0]);
            TMP_InputField field = target == null ? null : target.GetComponentInChildren<TMP_InputField>();
            Slider slider = target == null ? null : target.GetComponent<Slider>();
            // A Slider on the object itself wins when the text is a number. Otherwise an input
            // field anywhere under the object is used, so a slider given a non-numeric text
            // reports no input field unless one sits beneath it.
            if (slider != null && parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                // A slider takes the typed value as if dragged there.
                slider.value = value;
                Runtime.Frame();
                return;
            }
            if (field == null)
            {
                output.AppendLine("no input field named " + parts[0]);
                return;
            }
            // The field is focused, set and left, as a player's edit would be, rather than only
            // having its text set.
            field.ActivateInputField();
            field.text = parts.Length > 1 ? parts[1] : "";
            field.DeactivateInputField();
            Runtime.Frame();
        }

        private static void Show(string name, StringBuilder output)
        {
            // A named object is shown from depth 0. Without a name, every loaded scene is listed
            // with its active roots one level in.
            if (name.Length > 0)
            {
                GameObject root = Find(name);
                if (root == null)
                {
                    output.AppendLine("no active object named " + name);
                    return;
                }
                ShowTree(root, 0, output);
                return;
            }

            foreach (Scene scene in Runtime.LoadedScenes())
            {
                output.AppendLine("[" + scene.name + "]");
                foreach (GameObject root in scene.GetRootGameObjects())
                {
                    if (root.activeInHierarchy)
                    {
                        ShowTree(root, 1, output);
                    }
                }
            }
        }

        private static void ShowTree(GameObject go, int depth, StringBuilder output)
        {
            StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name);
            TMP_Text text = go.GetComponent<TMP_Text>();
            if (text != null && text.text.Length > 0)
            {
                // Newlines are written as \n, so each object stays on one output line.
                line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            }
            Image image = go.GetComponent<Image>();
            // A sprite is listed only while its image is not fully transparent.
            if (image != null && image.sprite != null && image.color.a > 0f)
            {
                line.Append(" [sprite " + image.sprite.name + "]");
            }
            // Fill is listed only below full: a half-filled bar shows "[fill 0.50]".
            if (image != null && image.fillAmount < 1f)
            {
                line.Append(" [fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            }
            // A battle unit is drawn as one figure: its name and health, not its parts.
            DwarfStats unit = go.GetComponent<DwarfStats>();
            // Health is rounded up, so 12.3 of 40 shows as "[hp 13/40]". Returning here skips the
            // unit's children and the tags below. The icons listed are the sprites under its
            // BattleDebuffPanel.
            if (unit != null)
            {
                output.AppendLine(line + " " + unit.dwarfName + (unit.isDead ? " [fallen]" : " [hp " + Mathf.CeilToInt(unit.getCurrentHealth()) + "/" + Mathf.CeilToInt(unit.getBaseHealth()) + "]")
                    + " at " + go.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture)
                    + string.Concat(go.GetComponentInChildren<BattleDebuffPanel>().GetComponentsInChildren<SpriteRenderer>().Select(icon => " [" + icon.sprite.name + "]")));
                return;
            }
            Selectable selectable = go.GetComponent<Selectable>();
            // Buttons, and any Selectable type from outside Unity's UI assembly, are tagged. Plain
            // Selectables, sliders and toggles are not, so the event cards' plain Selectable shows
            // no tag.
            if (selectable != null && (selectable is Button || selectable.GetType().Assembly != typeof(Selectable).Assembly))
            {
                line.Append(selectable.IsInteractable() ? " [button]" : " [button, not interactable]");
            }
            CanvasScaler scaler = go.GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                line.Append(" [reference " + scaler.referenceResolution.x.ToString(CultureInfo.InvariantCulture) + "x" + scaler.referenceResolution.y.ToString(CultureInfo.InvariantCulture) + "]");
            }
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            // Only a fully transparent group is tagged.
            if (group != null && group.alpha == 0f)
            {
                line.Append(" [transparent]");
            }
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go)
            {
                line.Append(" [selected]");
            }
            // A stretched or turned object shows its scale and its turn about z.
            Vector3 scale = go.transform.localScale;
            // eulerAngles gives z from 0 to 360, so a turn of -90 shows as "turned 270". "0.##"
            // prints 1.5 as "1.5" and 2 as "2".
            float turn = go.transform.localRotation.eulerAngles.z;
            if (scale != Vector3.one || Mathf.Abs(turn) > 0.001f)
            {
                line.Append(" [scale " + scale.x.ToString("0.##", CultureInfo.InvariantCulture) + "x" + scale.y.ToString("0.##", CultureInfo.InvariantCulture)
                    + ", turned " + turn.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            }
            output.AppendLine(line.ToString());
            foreach (Transform child in go.transform)
            {
                // Inactive children are skipped together with their whole subtree.
                if (child.gameObject.activeInHierarchy)
                {
                    ShowTree(child.gameObject, depth + 1, output);
                }
            }
        }
    }
}
