/*
 * Turns the user's typed commands into what Unity's input would give the scripts (keys, mouse,
 * touches, axes, UI buttons) and runs the frames between them; `show` prints the screen.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Keeps no state of its own. Every command writes to the static Input, advances Runtime by
    /// frames or seconds, and reads the objects that Scenes holds, so each command starts from
    /// whatever state the one before it left.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// The deltaTime reported by every Touch that Finger builds, one fiftieth of a second.
        /// </summary>
        const float Frame = 0.02f;

        /// <summary>Runs one command line; returns what it prints (empty for all but `show` and errors).</summary>
        public string Execute(string line)
        {
            // Trimming first means the Substring below starts right after the first separating
            // space, so rest never carries the command word. For example, "  press Guard Tower "
            // gives words ["press", "Guard", "Tower"] and rest "Guard Tower".
            line = line.Trim();
            // Blank lines and lines starting with # do nothing at all, not even a frame.
            if (line.Length == 0 || line.StartsWith("#")) return "";
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // rest keeps the inner spaces that Split drops, so button names made of several words
            // reach Press whole.
            var rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : null;
            try
            {
                // A missing argument makes words[n] throw IndexOutOfRangeException, which the
                // filter below turns into "bad command". For example, "click 3" fails on words[2].
                switch (words[0])
                {
                    case "wait": Runtime.Run(Number(words[1])); break;
                    // The key name is matched ignoring case, so "key escape" gives KeyCode.Escape.
                    // A name that is not a KeyCode throws ArgumentException.
                    case "key": Key(Enum.Parse<KeyCode>(words[1], true)); break;
                    case "press": return Press(rest);
                    // Only the pointer state changes here. No frame runs until a later command
                    // runs one.
                    case "hover": Scenes.mainMenu.PointerEnter(Button(rest).image); break;
                    case "leave": Scenes.mainMenu.PointerExit(); break;
                    // An optional fourth word "R" holds KeyCode.R during the right click.
                    case "click": Click(Number(words[1]), Number(words[2]), words.Length > 3 && words[3] == "R"); break;
                    case "select": Select(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                    case "tap": Tap(Number(words[1]), Number(words[2])); break;
                    case "tap2": Tap2(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                    case "swipe": Swipe(Number(words[1]), Number(words[2])); break;
                    case "axis": Axis(Number(words[1]), Number(words[2]), Number(words[3])); break;
                    case "show": return Show();
                    default: return "unknown command: " + words[0] + "\n";
                }
            }
            catch (Exception exception) when (exception is IndexOutOfRangeException || exception is FormatException || exception is ArgumentException)
            {
                return "bad command: " + line + "\n";
            }
            // Every command that gets here prints nothing.
            return "";
        }

        static float Number(string text)
        {
            // The invariant culture always reads "1.5" with a point, whatever the machine's
            // locale. "1,5" throws FormatException and so becomes "bad command".
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static (string name, UnityEngine.UI.Image image, Action<string> click) Button(string name)
        {
            // Takes the first entry with this exact name whose image exists and is active in the
            // hierarchy, which skips buttons in hidden windows. When none matches, FirstOrDefault
            // yields the default tuple, whose null click is what Press tests.
            return Scenes.buttons.FirstOrDefault(o => o.name == name && o.image && o.image.gameObject.activeInHierarchy);
        }

        /// <summary>A button named by the whole text, or by its first word with the rest as its argument.</summary>
        static string Press(string text)
        {
            // The whole text is tried first, so a name containing spaces wins. Only then is the
            // text split at its first space: "press a b c" tries "a b c", then button "a" with
            // argument "b c".
            var button = Button(text);
            string argument = null;
            if (button.click == null && text.Contains(' '))
            {
                button = Button(text.Substring(0, text.IndexOf(' ')));
                argument = text.Substring(text.IndexOf(' ') + 1);
            }
            if (button.click == null) return "no button " + text + " here\n";
            button.click(argument);
            // One frame runs after the click, so the next command sees its effect.
            Runtime.Frame();
            return "";
        }

        /// <summary>
        /// The key is down for exactly one frame. The release is written without running a frame,
        /// so it takes effect in whatever frame the next command runs.
        /// </summary>
        static void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Runtime.Frame();
            Input.SetKey(key, false);
        }

        static Vector3 Screen(float x, float z)
        {
            // Projects the ground point (x, 0, z) through the scene camera. Commands therefore
            // take map coordinates, not pixels.
            return Scenes.camera.WorldToScreenPoint(new Vector3(x, 0, z));
        }

        /// <summary>
        /// Right mouse button (1) is down for one frame and up for one frame. When march is true, R
        /// is held through both frames and released only afterwards, without another frame.
        /// </summary>
        static void Click(float x, float z, bool march)
        {
            Input.mousePosition = Screen(x, z);
            Input.SetKey(KeyCode.R, march);
            Input.SetMouseButton(1, true);
            Runtime.Frame();
            Input.SetMouseButton(1, false);
            Runtime.Frame();
            Input.SetKey(KeyCode.R, false);
        }

        /// <summary>
        /// A left-button drag over three frames: press at the first corner, move to the second,
        /// then release.
        /// </summary>
        static void Select(float x1, float z1, float x2, float z2)
        {
            Input.mousePosition = Screen(x1, z1);
            Input.SetMouseButton(0, true);
            Runtime.Frame();
            Input.mousePosition = Screen(x2, z2);
            Runtime.Frame();
            Input.SetMouseButton(0, false);
            Runtime.Frame();
        }

        static Touch Finger(int id, Vector3 position, TouchPhase phase, Vector2 delta = default)
        {
            // delta defaults to zero, which is what Began, Stationary and Ended touches use here.
            return new Touch { fingerId = id, position = position, phase = phase, deltaPosition = delta, deltaTime = Frame };
        }

        /// <summary>
        /// Began for one frame, Ended for one frame, then the touch list is emptied so no finger
        /// lingers into later commands.
        /// </summary>
        static void Tap(float x, float z)
        {
            var position = Screen(x, z);
            Input.SetTouches(Finger(0, position, TouchPhase.Began));
            Runtime.Frame();
            Input.SetTouches(Finger(0, position, TouchPhase.Ended));
            Runtime.Frame();
            Input.SetTouches();
        }

        /// <summary>
        /// A two-finger hold: both fingers begin for one frame, stay Stationary for half a second
        /// of Runtime.Run, then end for one frame before the list is cleared.
        /// </summary>
        static void Tap2(float x1, float z1, float x2, float z2)
        {
            Vector3 a = Screen(x1, z1), b = Screen(x2, z2);
            Input.SetTouches(Finger(0, a, TouchPhase.Began), Finger(1, b, TouchPhase.Began));
            Runtime.Frame();
            Input.SetTouches(Finger(0, a, TouchPhase.Stationary), Finger(1, b, TouchPhase.Stationary));
            Runtime.Run(0.5f);
            Input.SetTouches(Finger(0, a, TouchPhase.Ended), Finger(1, b, TouchPhase.Ended));
            Runtime.Frame();
            Input.SetTouches();
        }

        /// <summary>
        /// Starts at the screen point of the ground below the camera. The total screen offset is
        /// measured between world (0,0) and (dx,dz), then cut into 10 equal steps. Each Moved touch
        /// reports one step as its deltaPosition, so an offset of 200 pixels gives 20-pixel moves.
        /// In all it runs 12 frames.
        /// </summary>
        static void Swipe(float dx, float dz)
        {
            const int steps = 10;
            Vector3 start = Screen(Scenes.camera.transform.position.x, Scenes.camera.transform.position.z);
            Vector3 step = (Screen(dx, dz) - Screen(0, 0)) / steps;
            Input.SetTouches(Finger(0, start, TouchPhase.Began));
            Runtime.Frame();
            for (int i = 1; i <= steps; i++)
            {
                Input.SetTouches(Finger(0, start + step * i, TouchPhase.Moved, step));
                Runtime.Frame();
            }
            Input.SetTouches(Finger(0, start + step * steps, TouchPhase.Ended));
            Runtime.Frame();
            Input.SetTouches();
        }

        /// <summary>
        /// Both axes keep these values, unclamped here, for the whole run, then both go back to 0.
        /// </summary>
        static void Axis(float horizontal, float vertical, float seconds)
        {
            Input.SetAxis("Horizontal", horizontal);
            Input.SetAxis("Vertical", vertical);
            Runtime.Run(seconds);
            Input.SetAxis("Horizontal", 0);
            Input.SetAxis("Vertical", 0);
        }

        static string Cell(Vector3 position)
        {
            // Rounds the world position to whole cells: (13.2, 0, 7.8) prints "13,8".
            return Mathf.RoundToInt(position.x) + "," + Mathf.RoundToInt(position.z);
        }

        static string Colour(Color color)
        {
            // Prints red, green and blue with two decimals and leaves out alpha: pure red prints
            // "(1.00,0.00,0.00)".
            return string.Format(CultureInfo.InvariantCulture, "({0:0.00},{1:0.00},{2:0.00})", color.r, color.g, color.b);
        }

        /// <summary>
        /// Reports one of two screens. If the menu object exists, it lists windows, buttons and
        /// option rows. Otherwise it reports the match once its controller is registered in Info.
        /// </summary>
        static string Show()
        {
            var text = new StringBuilder();
            if (Scenes.mainMenu)
            {
                // Only direct children of the canvas are listed, and each is tested with
                // activeSelf rather than activeInHierarchy.
                foreach (Transform window in Scenes.canvas)
                    if (window.gameObject.activeSelf) text.Append("window ").Append(window.name).Append('\n');
                foreach (var button in Scenes.buttons.Where(o => o.image.gameObject.activeInHierarchy))
                    text.Append("button ").Append(button.name).Append(' ').Append(Colour(button.image.color))
                        .Append(" text ").Append(Colour(button.image.GetComponentInChildren<UnityEngine.UI.Text>().color)).Append('\n');
                foreach (Transform row in Scenes.optionWindow)
                    text.Append("option ").Append(row.name).Append(' ').Append(row.GetComponentInChildren<UnityEngine.UI.Text>().text).Append('\n');
                return text.ToString();
            }
            // While the match loads its initializer has not run yet and the screen holds nothing.
            if (!Scenes.controller || Info.controller != Scenes.controller) return "";
            var ui = Scenes.ui;
            var contender = Scenes.player.contender;
            // Prints the three resource texts exactly as the UI shows them, not counts computed
            // here.
            text.Append("gold ").Append(ui.resources[0].text).Append(" wood ").Append(ui.resources[1].text)
                .Append(" food ").Append(ui.resources[2].text).Append('\n');
            // The message shows while its alpha is above 0 of 255: the fade's last step leaves a hair above 0.
            if (ui.communique.text.Length > 0 && Mathf.RoundToInt(ui.communique.color.a * 255) > 0) text.Append("message ").Append(ui.communique.text).Append('\n');
            // The game counts as paused while the popup object is active.
            text.Append("paused ").Append(Scenes.popup.activeSelf ? "yes" : "no")
                .Append(" camera ").Append(Cell(Scenes.camera.transform.position))
                .Append(" shadows ").Append(Scenes.light.shadows).Append('\n');
            // One entry per group: its unit name and size, with the group at contender.groupId
            // marked, as in "Footman x3 (chosen), Archer x2".
            if (contender.group != null && contender.group.Count > 0)
                text.Append("groups ").Append(string.Join(", ", contender.group.Select((o, i) =>
                    o.statistic.Name + " x" + o.group.Count + (i == contender.groupId ? " (chosen)" : "")))).Append('\n');
            if (ui.capabilityParent.gameObject.activeSelf)
            {
                // Where(o => o) uses Unity's object test to drop destroyed icons that are still
                // children.
                var icons = ui.capabilityParent.Cast<Transform>().Where(o => o).Select(o => o.name);
                text.Append("capabilities ").Append(string.Join(", ", icons)).Append('\n');
            }
            var preview = Scenes.player.buildingModel;
            if (preview)
            {
                // "red 2/9" would mean 2 of the preview's 9 tiles are tinted with more red than
                // green.
                var tiles = preview.GetComponentsInChildren<SpriteRenderer>();
                text.Append("preview ").Append(contender.construction.Name).Append(' ').Append(Cell(preview.position))
                    .Append(" red ").Append(tiles.Count(o => o.color.r > o.color.g)).Append('/').Append(tiles.Length).Append('\n');
            }
            // The training line needs both the panel active and a selected fabrication. The belt
            // width is rounded to whole units.
            if (ui.trainingParent.activeSelf && ui.fabrication)
                text.Append("training ").Append(string.Join(", ", ui.fabrication.queue.Select(o => o.GetInformation().Name)))
                    .Append(" belt ").Append(Mathf.RoundToInt(ui.trainingStateBelt.sizeDelta.x)).Append('\n');
            // Lists every contender's buildings, then its units: side id, name, cell, health
            // rounded up and maximum health. A health of 37.2 of 120 prints "38/120".
            foreach (var side in Scenes.controller.contender)
                foreach (var data in side.armyBuilding.Concat(side.armyUnit))
                {
                    // Destroyed entries can stay in the lists, and Unity's object test skips them.
                    if (!data) continue;
                    text.Append(side.contenderId).Append(' ').Append(data.statistic.Name).Append(' ').Append(Cell(data.transform.position))
                        .Append(' ').Append((int)Math.Ceiling(data.health)).Append('/').Append(data.HealthMax());
                    if (data.movement && data.movement.move) text.Append(" moving");
                    if (data.attack && data.attack.attack) text.Append(" attacking");
                    // A child named Budowa, the same name as the race's buildingField prefab,
                    // marks work in progress. It prints "building" when that child has a Making
                    // component, otherwise "modernising".
                    var field = data.transform.Find("Budowa");
                    if (field) text.Append(field.GetComponent<Making>() ? " building" : " modernising");
                    text.Append('\n');
                }
            text.Append("corpses ").Append(Scenes.controller.corpse.Count).Append(" mines ").Append(Info.map.goldMine.Length)
                .Append(" trees ").Append(Info.map.tree.Length).Append('\n');
            return text.ToString();
        }
    }
}
