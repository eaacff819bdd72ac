/*
 * Drives the program from text lines on standard input. Main boots, lets the start frames pass,
 * then hands each line to Run. Run either prints (Show, help) or finds an object by hierarchy path
 * with Find and raises the UI event handlers on it directly; it then lets frames pass, so the next
 * show sees the result. Show walks the active views and their element trees and then reports the
 * character, the video screens, the world canvases and the camera view. Paths that Show prints use
 * the same naming as NameOf, so they can be fed back to Find.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Debug.Components;
using PrinoNo.AssFramework.Runtime.App.Screens;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Components.Visualizers;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Components.Common.Features;
using SelviVio.Runtime.App.Modules.Character.Entities;
using SelviVio.Runtime.App.Modules.World.Model.DataHolders;
using SelviVio.Runtime.App.Screens.Avatars.AvatarCustomization.Subviews;
using SelviVio.Runtime.Core.Services.VideoPlayer;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Runtime.Core.Subviews;
using Start.Scenes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Runs the player loop until Application.Quit, reading commands from standard input in place of the screen,
    /// the pointer and the keyboard.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Frames let pass after each acting command (click, type, submit, select, drag, key), so
        /// the screens react before the next command. The other commands return before this wait.
        /// </summary>
        private const int FramesAfterCommand = 10;
        /// <summary>
        /// Frames run after boot and before the first prompt, so the first scene is up when
        /// commands begin.
        /// </summary>
        private const int FramesAtStart = 30;
        /// <summary>
        /// Seconds of running time given after Application.Quit; Main's loop checks
        /// EngineLoop.QuitRequested once the command returns.
        /// </summary>
        private const float QuitWaitSeconds = 35f;

        /// <summary>
        /// Printed as it stands by the help command; each entry matches a case in Run's switch.
        /// </summary>
        private const string Help =
            "show                  the active screens and popups: texts, images, inputs, buttons, toggles, dropdowns, sliders,\n" +
            "                      pointer controls, the avatar preview's turn; where the character stands, its state and\n" +
            "                      gesture; the world's canvases and video screens\n" +
            "click <path>          click a button, toggle or pointer control as a pointer does: press, release, click\n" +
            "                      (a path as shown, or its end)\n" +
            "type <path> <text>    type into an input field (select, set the text, leave it; \\n is a line break),\n" +
            "                      or set a slider to the number\n" +
            "submit <path>         press Enter in an input field\n" +
            "select <path> <n>     pick option n of a dropdown\n" +
            "drag <path> <target>  drag an object onto the middle of another (a card onto a board); the target is the\n" +
            "                      last word, the path may hold spaces\n" +
            "key <KeyCode>[+<KeyCode>...] [seconds]\n" +
            "                      press keys together (Escape, Return, W, D+Alpha7, ...), hold them for the seconds\n" +
            "                      (one frame when none is given), then release them\n" +
            "frames <n>            let n frames pass\n" +
            "wait <seconds>        let the time pass\n" +
            "quit                  ask the program to quit\n" +
            "help                  this list\n" +
            "A file dialog takes a file's path from the next line (an empty line chooses nothing).";

        public static int Main(string[] args)
        {
            // Output is UTF-8, so texts outside ASCII print as they are.
            Console.OutputEncoding = Encoding.UTF8;
            Startup.Boot();
            EngineLoop.Frames(FramesAtStart);
            Console.WriteLine("Started. Type 'help' for the commands.");

            while (!EngineLoop.QuitRequested)
            {
                Console.Write("> ");
                string line = Console.ReadLine();
                // A null line means standard input has ended, which ends the program with 0.
                if (line == null) break;
                line = line.Trim();
                if (line.Length == 0) continue;
                // A failing command prints its message, and the prompt comes back: bad numbers,
                // unknown key names, a missing argument or Find's "no active object" all land
                // here.
                try
                {
                    if (!Run(line, Console.Out)) break;
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs one command and lets frames pass; false when the input asks to stop reading.
        /// </summary>
        public static bool Run(string line, TextWriter output)
        {
            // The line is already trimmed and not empty, so parts[0] always exists; the command
            // word is matched without regard to case.
            string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;

            // Commands that only read, or that advance time themselves, return at once; acting
            // commands break out to the shared frames at the end.
            switch (command)
            {
                case "show":
                    output.Write(Show());
                    return true;
                case "help":
                    output.WriteLine(Help);
                    return true;
                case "click":
                    Click(Find(rest));
                    break;
                case "type":
                {
                    // Only the first word is the path, so a type path can't hold spaces; for "type
                    // Login/name Ann Lee" the path is "Login/name" and the text "Ann Lee".
                    string[] pathText = rest.Split(new[] { ' ' }, 2);
                    Type(Find(pathText[0]), pathText.Length > 1 ? pathText[1] : string.Empty);
                    break;
                }
                case "submit":
                    Submit(Find(rest));
                    break;
                case "select":
                {
                    string[] pathIndex = rest.Split(new[] { ' ' }, 2);
                    Select(Find(pathIndex[0]), int.Parse(pathIndex[1], CultureInfo.InvariantCulture));
                    break;
                }
                case "drag":
                {
                    // The target is the last word: the dragged object's path may hold spaces (a card named after its text).
                    int cut = rest.LastIndexOf(' ');
                    // For "drag Cards/Red card Board" the cut is at the last space: the path is
                    // "Cards/Red card" and the target is "Board".
                    Drag(Find(rest.Substring(0, cut)), Find(rest.Substring(cut + 1)));
                    break;
                }
                case "key":
                {
                    // For "key D+Alpha7 0.5" the keys D and Alpha7 are held for 0.5 seconds; key
                    // names are parsed ignoring case, and "key Escape" holds for one frame.
                    string[] keysSeconds = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    HoldKeys(keysSeconds.Length > 1 ? float.Parse(keysSeconds[1], CultureInfo.InvariantCulture) : 0f,
                        keysSeconds[0].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
                    break;
                }
                case "frames":
                    // Frames and wait advance time themselves, so they skip the frames after
                    // acting commands.
                    EngineLoop.Frames(int.Parse(rest, CultureInfo.InvariantCulture));
                    return true;
                case "wait":
                    EngineLoop.RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
                    return true;
                case "quit":
                    // The program may hold the quit back while it says goodbye.
                    Application.Quit();
                    EngineLoop.RunFor(QuitWaitSeconds);
                    return true;
                default:
                    // Unknown words are reported without letting any frames pass.
                    output.WriteLine("unknown command; type 'help'");
                    return true;
            }

            EngineLoop.Frames(FramesAfterCommand);
            return true;
        }

        #region Showing

        /// <summary>
        /// Each active screen and subview (popups among them) and debug view with its active texts and controls, by
        /// hierarchy path, then what shows of the world.
        /// </summary>
        public static string Show()
        {
            var text = new StringBuilder();
            // Screens come first, then subviews, popups and debug views.
            foreach (Component view in ActiveViews())
            {
                // Popups are tested before subviews so they get their own label; whatever else
                // ActiveViews yields is an FpsHelper or LogHelper, labelled debug.
                string kind = view is BaseScreen ? "screen" : view is BasePopupSubview ? "popup" : view is BaseSubview ? "subview" : "debug";
                text.AppendLine($"[{kind}] {view.GetType().Name}  ({PathOf(view.transform)})");
                // Element paths are printed relative to the view, starting with the view's own
                // name.
                AppendElements(text, view.transform, view.transform);
            }
            // Where the player's own character stands in the world, as the camera shows it.
            MyLocalCharacterEntity character = CharacterModule.GetMyLocalCharacter();
            if (character != null)
            {
                // The room is printed by name when a RoomEnumContainer exists and RoomId is within
                // its names; otherwise the number is printed, as when the id is 2 and there are 2
                // names.
                List<string> rooms = UnityEngine.Object.FindObjectOfType<RoomEnumContainer>()?.Names;
                int room = NavigationModule.RoomId;
                // Each active feature object adds ", gesture <name>"; the feature list is read
                // from the character's private field.
                string gestures = string.Concat(Placing.Get<List<BaseFeature>>(character, "_features").Where(f => f.gameObject.activeSelf).Select(f => ", gesture " + f.name));
                // The state comes from the non-public CurrentState property through
                // CharacterStateProperty.
                text.AppendLine($"[character] at {character.transform.position} in room {(rooms != null && room < rooms.Count ? rooms[room] : room.ToString())}, " +
                                $"{CharacterStateProperty.GetValue(character)}{gestures}");
            }
            // The URL videos' screens: the video that plays there and what their surface shows.
            foreach (UrlVideoVisualizer screen in UnityEngine.Object.FindObjectsOfType<UrlVideoVisualizer>())
            {
                string url = UrlVideosModel.GetVideoUrl(Placing.Get<int>(screen, "_activityId"));
                // Three cases: no URL for the activity, a URL whose video is not visible, or one
                // that is visible and paused or playing.
                string playing = string.IsNullOrEmpty(url) ? "no video" : !VideoPlayerService.IsVisible(url) ? "not playing " + url : (VideoPlayerService.IsPaused(url) ? "paused " : "playing ") + url;
                // Only the first renderer's materials are listed; a material without a main
                // texture is shown by name alone.
                IEnumerable<string> shown = Placing.Get<Renderer[]>(screen, "_renderers")[0].sharedMaterials
                    .Select(m => m.mainTexture == null ? m.name : $"{m.name} {m.mainTexture.width}x{m.mainTexture.height}");
                text.AppendLine($"[video] {PathOf(screen.transform)}: {playing}; shows {string.Join(", ", shown)}");
            }
            // The canvases that stand in the world, outside the apps' screens, that show something.
            foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.GetComponentInParent<BaseApp>() == null))
            {
                var elements = new StringBuilder();
                AppendElements(elements, canvas.transform, canvas.transform);
                // The header is skipped when the canvas shows no element, and it is named after
                // the canvas's parent.
                if (elements.Length > 0) text.AppendLine($"[world] {NameOf(canvas.transform.parent ?? canvas.transform)}  ({PathOf(canvas.transform)})").Append(elements);
            }
            AppendView(text);
            return text.ToString();
        }

        /// <summary>
        /// What the screen shows of the world besides: where the main camera is and its mode, the sun, and the colour of
        /// each material of the world's parts.
        /// </summary>
        private static void AppendView(StringBuilder text)
        {
            // Nothing of the view is printed when there is no main camera.
            if (!CamerasModule.TryGetMainCamera(out Camera camera)) return;
            text.AppendLine($"[camera] at {camera.transform.position} mode {CamerasModule.CurrentMode}");
            if (RenderSettings.sun != null) text.AppendLine($"[sun] {RenderSettings.sun.name}");
            // Distinct lists a material shared by several renderers once.
            foreach (Material material in UnityEngine.Object.FindObjectsOfType<WorldPartHolder>()
                         .SelectMany(p => p.GetComponentsInChildren<Renderer>()).SelectMany(r => r.sharedMaterials).Distinct())
                text.AppendLine($"[material] {material.name}: {material.color}");
        }

        private static IEnumerable<Component> ActiveViews()
        {
            // FindObjectsOfType returns active objects only, so hidden screens and popups are left
            // out; OrderBy is stable, so the order among the rest is kept.
            return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(IsView)
                .OrderBy(v => v is BaseScreen ? 0 : 1);
        }

        private static bool IsView(Component component)
        {
            // These four kinds are listed as views; every other component is at most an element of
            // one.
            return component is BaseScreen || component is BaseSubview || component is FpsHelper || component is LogHelper;
        }

        private static void AppendElements(StringBuilder text, Transform view, Transform node)
        {
            foreach (Component component in node.GetComponents<Component>())
            {
                string element = Describe(component);
                // Describe leaves a {path} placeholder, filled here with the node's path from the
                // view.
                if (element != null) text.AppendLine("  " + element.Replace("{path}", RelativePath(view, node)));
            }
            foreach (Transform child in node)
            {
                // A nested view is shown on its own.
                if (!child.gameObject.activeInHierarchy || child.GetComponents<Component>().Any(IsView)) continue;
                AppendElements(text, view, child);
            }
        }

        private static string Describe(Component component)
        {
            // The first matching case wins, one line for each described component on the object.
            // Toggles precede buttons, and the pointer case comes before Slider and the images, so
            // a non-Selectable object with pointer handlers is listed as a pointer.
            switch (component)
            {
                case TMP_InputField input:
                    // A password field shows one star for each character, as "***" for a
                    // three-letter text.
                    return $"input    {{path}}: \"{Masked(input.text, input.contentType == TMP_InputField.ContentType.Password)}\"{Disabled(input)}";
                case TMP_Dropdown dropdown:
                    // Options are listed with their indexes for the select command, as "1 of [0
                    // Red, 1 Blue]".
                    return $"dropdown {{path}}: {dropdown.value} of [{string.Join(", ", dropdown.options.Select((o, i) => i + " " + o.text))}]{Disabled(dropdown)}";
                case Toggle toggle:
                    return $"toggle   {{path}}: {(toggle.isOn ? "[x]" : "[ ]")}{Disabled(toggle)}";
                case Button button:
                    return $"button   {{path}}{Disabled(button)}";
                // Components of an object that has a Selectable are skipped here, so a button's
                // own click handling doesn't add a second line.
                case Component pointer when IsPointerControl(pointer) && pointer.GetComponent<Selectable>() == null:
                    return $"pointer  {{path}} ({pointer.GetType().Name})";
                case Slider slider:
                    return $"slider   {{path}}: {slider.value.ToString(CultureInfo.InvariantCulture)}{Disabled(slider)}";
                case RawImage image when image.texture != null:
                    return $"image    {{path}}: {image.texture.width}x{image.texture.height}";
                case Image image when image.sprite != null:
                    return $"image    {{path}}: {image.sprite.name} {image.color}";
                case BaseCustomizationSubview customizer:
                    // DeltaAngle maps the euler angle into -180 to 180, so a preview at 350
                    // degrees prints "turned -10".
                    return $"preview  {{path}}: turned {Mathf.DeltaAngle(0f, Placing.Get<Transform>(customizer, "_transformAvatarVisualizer").localEulerAngles.y).ToString("0.##", CultureInfo.InvariantCulture)}";
                case TMP_Text label:
                    return $"text     {{path}}: \"{label.text}\"";
                case Text label:
                    return $"text     {{path}}: \"{label.text}\"";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looked up once for the character line in Show.
        /// </summary>
        private static readonly PropertyInfo CharacterStateProperty =
            typeof(BaseLocalCharacterEntity).GetProperty("CurrentState", BindingFlags.Instance | BindingFlags.NonPublic);

        private static bool IsPointerControl(Component component)
        {
            return component is IPointerDownHandler || component is IPointerUpHandler || component is IPointerClickHandler;
        }

        private static string Masked(string value, bool password)
        {
            return password ? new string('*', value.Length) : value;
        }

        private static string Disabled(Selectable selectable)
        {
            return selectable.IsInteractable() ? string.Empty : " (disabled)";
        }

        private static string PathOf(Transform node)
        {
            var names = new List<string>();
            // Names are collected from the node up to the root and put in front each time, so the
            // result reads root first.
            for (Transform t = node; t != null; t = t.parent) names.Insert(0, NameOf(t));
            return string.Join("/", names);
        }

        private static string RelativePath(Transform view, Transform node)
        {
            var names = new List<string>();
            // The walk stops at the view and then puts the view's name in front; for the view
            // itself the path is just its name.
            for (Transform t = node; t != null && t != view; t = t.parent) names.Insert(0, NameOf(t));
            names.Insert(0, NameOf(view));
            return string.Join("/", names);
        }

        /// <summary>
        /// The object's name, with #n (from 1) among the siblings of the same name when there are several.
        /// </summary>
        private static string NameOf(Transform node)
        {
            // Root objects are never numbered, as they have no siblings under a parent.
            if (node.parent == null) return node.name;
            List<Transform> same = node.parent.Cast<Transform>().Where(t => t.name == node.name).ToList();
            // With three siblings named "Item", the second prints as "Item#2"; the number follows
            // sibling order.
            return same.Count > 1 ? node.name + "#" + (same.IndexOf(node) + 1) : node.name;
        }

        #endregion

        #region Acting

        /// <summary>
        /// The active object whose hierarchy path is the given path or ends with it; a control is preferred.
        /// </summary>
        public static GameObject Find(string path)
        {
            // Leading and trailing slashes are ignored, so "/Login/ok/" and "Login/ok" match the
            // same objects.
            string[] wanted = path.Trim('/').Split('/');
            List<GameObject> found = UnityEngine.Object.FindObjectsOfType<Transform>()
                .Where(t => EndsWith(t, wanted))
                .Select(t => t.gameObject)
                .ToList();
            if (found.Count == 0) throw new ArgumentException("no active object at '" + path + "'");
            // When several objects match, one with a Selectable or a pointer handler wins: "name"
            // matching both a label and an input field gives the input field. Otherwise the first
            // match is taken.
            return found.FirstOrDefault(g => g.GetComponent<Selectable>() != null || g.GetComponents<Component>().Any(IsPointerControl)) ?? found[0];
        }

        private static bool EndsWith(Transform node, string[] names)
        {
            Transform t = node;
            // The path is compared from its last name upwards; each name may match the numbered
            // name or the plain name, so "Item" matches "Item#2" too.
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || (NameOf(t) != names[i] && t.name != names[i])) return false;
            return true;
        }

        /// <summary>
        /// A pointer's press, then (a frame later when something takes the press) its release and its click.
        /// </summary>
        public static void Click(GameObject target)
        {
            var pointer = new PointerEventData(EventSystem.current);
            IPointerDownHandler[] presses = target.GetComponents<IPointerDownHandler>();
            IPointerUpHandler[] releases = target.GetComponents<IPointerUpHandler>();
            IPointerClickHandler[] clicks = target.GetComponents<IPointerClickHandler>();
            // An object with no pointer handler at all is refused, not silently passed over.
            if (presses.Length + releases.Length + clicks.Length == 0) throw new ArgumentException(target.name + " can't be clicked");
            foreach (IPointerDownHandler press in presses) press.OnPointerDown(pointer);
            // A frame passes between press and release only when some handler took the press, so
            // pressed states can show for a frame.
            if (presses.Length > 0) EngineLoop.Frame();
            foreach (IPointerUpHandler release in releases) release.OnPointerUp(pointer);
            foreach (IPointerClickHandler click in clicks) click.OnPointerClick(pointer);
        }

        public static void Type(GameObject target, string value)
        {
            // A slider takes the number in place of text, parsed in the invariant culture.
            var slider = target.GetComponent<Slider>();
            if (slider != null)
            {
                slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                return;
            }
            // A literal backslash and n in the command becomes a line break.
            value = value.Replace("\\n", "\n");
            var input = target.GetComponent<TMP_InputField>();
            if (input == null) throw new ArgumentException(target.name + " is not an input field");
            // The text is set between OnSelect and OnDeselect, as a user focusing the field,
            // typing and leaving it.
            input.OnSelect(new BaseEventData(EventSystem.current));
            input.text = value;
            input.OnDeselect(new BaseEventData(EventSystem.current));
        }

        public static void Submit(GameObject target)
        {
            var handler = target.GetComponent<ISubmitHandler>();
            if (handler == null) throw new ArgumentException(target.name + " can't be submitted");
            handler.OnSubmit(new BaseEventData(EventSystem.current));
        }

        public static void Select(GameObject target, int index)
        {
            var dropdown = target.GetComponent<TMP_Dropdown>();
            if (dropdown == null) throw new ArgumentException(target.name + " is not a dropdown");
            // The index is set without a range check here.
            dropdown.value = index;
        }

        /// <summary>
        /// Presses the pointer on the object, moves it to the middle of the target and lets it go there.
        /// </summary>
        public static void Drag(GameObject target, GameObject onto)
        {
            var handler = target.GetComponent<IDragHandler>();
            if (handler == null) throw new ArgumentException(target.name + " can't be dragged");
            // Positions are taken from the transforms' positions, the start at the dragged object
            // and the end at the target's middle.
            var pointer = new PointerEventData(EventSystem.current) { position = target.transform.position };
            target.GetComponent<IBeginDragHandler>()?.OnBeginDrag(pointer);
            pointer.position = onto.transform.position;
            // One OnDrag moves straight to the target, and no frames pass between begin, drag and
            // end.
            handler.OnDrag(pointer);
            target.GetComponent<IEndDragHandler>()?.OnEndDrag(pointer);
        }

        public static void PressKey(KeyCode key)
        {
            // A single press lasts one frame.
            HoldKeys(0f, key);
        }

        /// <summary>
        /// Presses the keys together, holds them for the given seconds (one frame at least), then releases them.
        /// </summary>
        public static void HoldKeys(float seconds, params KeyCode[] keys)
        {
            // The keys stay down through every frame run below.
            foreach (KeyCode key in keys) Input.SetKey(key, true);
            if (seconds > 0f) EngineLoop.RunFor(seconds);
            else EngineLoop.Frame();
            foreach (KeyCode key in keys) Input.SetKey(key, false);
        }

        #endregion
    }
}
