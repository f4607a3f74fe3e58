// Stand-in for the player's input devices and display: the text commands (wait, key, button, hold, axis, mouse, click, ui, hover, unhover, set, type, screen, world).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void RunCommands(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null) Execute(line);
        }

        public static void Execute(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int sp = line.IndexOf(' ');
            string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            if (cmd != "type" && cmd != "set")
            {
                int hash = rest.IndexOf('#');
                if (hash >= 0) rest = rest.Substring(0, hash).Trim();
            }
            string[] args = rest.Length == 0 ? new string[0] : rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (cmd)
                {
                    case "wait": Run(Num(args[0])); break;
                    case "key": Input.Press("k:" + Key(args[0]), 0); Step(); Step(); break;
                    case "button": Input.Press("b:" + args[0], 0); Step(); Step(); break;
                    case "hold":
                        Input.Press(TryKey(args[0], out KeyCode k) ? "k:" + k : "b:" + args[0], Num(args[1]));
                        Step();
                        break;
                    case "axis":
                        Input.SetAxis(string.Join(" ", args.Take(args.Length - 1)), Num(args[args.Length - 1]));
                        Step();
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(Num(args[0]) * Camera.PixelsPerUnit, Num(args[1]) * Camera.PixelsPerUnit, 0);
                        Step();
                        break;
                    case "click": Input.Press("m:" + (args.Length > 0 ? args[0] : "0"), 0); Step(); Step(); break;
                    case "ui": PointerCommand("ui", args, ClickUi); break;
                    case "hover":
                        PointerCommand("hover", args, go =>
                        {
                            // Pointer gives enter only to the first object up the hierarchy that
                            // has a handler. Unity's event system sends pointer-enter to the
                            // hovered object and to each parent not already hovered, so parents
                            // with their own enter handlers are reached there too; unhover differs
                            // from Unity in the same way for pointer-exit.
                            if (!Pointer<IPointerEnterHandler>(go, (h, d) => h.OnPointerEnter(d))) Debug.Line("hover: '" + go.name + "' has no pointer-enter handler");
                        });
                        break;
                    case "unhover":
                        PointerCommand("unhover", args, go =>
                        {
                            if (!Pointer<IPointerExitHandler>(go, (h, d) => h.OnPointerExit(d))) Debug.Line("unhover: '" + go.name + "' has no pointer-exit handler");
                        });
                        break;
                    case "set": SetCommand(args, rest); break;
                    case "type":
                        QueueFrameAction(() =>
                        {
                            if (Object.IsNull(InputField.focused) || !InputField.focused.isActiveAndEnabled) Debug.Line("type: no focused input field");
                            else InputField.focused.text += rest;
                        });
                        Step();
                        break;
                    case "screen": PrintScreen(); break;
                    case "world": PrintWorld(rest); break;
                    default: Debug.Line("unknown command: " + line); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Debug.Line("bad command: " + line);
            }
        }

        static float Num(string s) => float.Parse(s, NumberStyles.Float, Inv);

        static bool TryKey(string s, out KeyCode k)
        {
            if (s.Equals("Enter", StringComparison.OrdinalIgnoreCase)) s = "Return";
            if (s.Equals("Esc", StringComparison.OrdinalIgnoreCase)) s = "Escape";
            return Enum.TryParse(s, true, out k) && !int.TryParse(s, out _);
        }

        static KeyCode Key(string s)
        {
            if (!TryKey(s, out KeyCode k)) throw new FormatException();
            return k;
        }

        // ---------------- UI commands ----------------

        static bool IsUi(GameObject go) => go.transform is RectTransform;

        // Active UI objects of that name; failing those, active objects of that name with a pointer handler.
        static List<GameObject> ActiveUiNamed(string name)
        {
            var named = HierarchyOrder(true).Where(g => g.name == name).ToList();
            var ui = named.Where(IsUi).ToList();
            return ui.Count > 0 ? ui : named.Where(g => g.components.Any(c => c is IEventSystemHandler)).ToList();
        }

        // Splits "NAME [N]" where NAME may contain spaces; returns the Nth active UI object.
        static GameObject FindUi(string[] args, out string name)
        {
            int n = 1;
            int count = args.Length;
            if (count > 1 && int.TryParse(args[count - 1], out int parsed)) { n = parsed; count--; }
            name = string.Join(" ", args.Take(count)).Trim('"');
            var list = ActiveUiNamed(name);
            return n >= 1 && n <= list.Count ? list[n - 1] : null;
        }

        static void PointerCommand(string cmd, string[] args, Action<GameObject> action)
        {
            // The object is picked by name, so the event reaches it even when other UI covers it
            // or it has no raycast target. Unity sends pointer events only to the topmost object
            // its raycast hits.
            GameObject go = FindUi(args, out string name);
            if (go == null) { Debug.Line(cmd + ": no active UI object '" + name + "'"); return; }
            QueueFrameAction(() => action(go));
            Step();
        }

        /// <summary>
        /// Only the left button is set; position, press position and raycast results stay at their
        /// defaults. Unity's input module fills these from the real pointer.
        /// </summary>
        static PointerEventData PointerData() => new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left
        };

        // Like the event system: the first object up the hierarchy with a handler gets the event, on each of its handlers.
        static bool Pointer<T>(GameObject go, Action<T, PointerEventData> call) where T : class
        {
            var data = PointerData();
            for (Transform t = go.transform; t != null; t = t.parentInternal)
            {
                var handlers = t.gameObject.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (T h in handlers) call(h, data);
                return true;
            }
            return false;
        }

        static void ClickUi(GameObject go)
        {
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && !s.IsInteractable()) Debug.Line("ui: '" + go.name + "' is not interactable");
            if (!Pointer<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d))) Debug.Line("ui: '" + go.name + "' has no click handler");
        }

        static void SetCommand(string[] args, string rest)
        {
            // The longest leading words that name an active UI object are the name; the rest is the value.
            for (int count = args.Length - 1; count >= 1; count--)
            {
                string name = string.Join(" ", args.Take(count)).Trim('"');
                var list = ActiveUiNamed(name);
                if (list.Count == 0) continue;
                GameObject go = list[0];
                string value = string.Join(" ", args.Skip(count)).Trim('"');
                QueueFrameAction(() => SetValue(go, value));
                Step();
                return;
            }
            Debug.Line("set: no active UI object in '" + rest + "'");
        }

        static void SetValue(GameObject go, string value)
        {
            if (go.GetComponent<Slider>() is Slider slider) slider.value = Num(value);
            else if (go.GetComponent<Dropdown>() is Dropdown dd)
            {
                int index = int.TryParse(value, out int i) ? i : dd.options.FindIndex(o => o.text == value);
                if (index < 0) Debug.Line("set: '" + go.name + "' has no option '" + value + "'");
                else dd.value = index;
            }
            else if (go.GetComponent<InputField>() is InputField field)
            {
                field.text = value;
                field.onEndEdit.Invoke(field.text);
            }
            else if (go.GetComponent<Toggle>() is Toggle toggle)
                toggle.isOn = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
            else Debug.Line("set: '" + go.name + "' has no Slider, Dropdown, InputField or Toggle");
        }

        // ---------------- screen and world ----------------

        static string F(float v) => v.ToString("0.##", Inv);
        static string Quote(string s) => "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

        static void PrintScreen()
        {
            Debug.Line("screen");
            foreach (GameObject go in HierarchyOrder(true))
            {
                if (!IsUi(go)) continue;
                var sb = new StringBuilder();
                foreach (Component c in go.components)
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    switch (c)
                    {
                        case Text t: sb.Append(' ').Append(Quote(t.text)); break;
                        case TMPro.TMP_Text t: sb.Append(' ').Append(Quote(t.text)); break;
                        case Image img:
                            if (img.sprite != null) sb.Append(" image=").Append(img.sprite.name);
                            if (img.fillAmount != 1f) sb.Append(" fill=").Append(F(img.fillAmount));
                            break;
                        case Button btn: sb.Append(" [button]").Append(btn.interactable ? "" : "(disabled)"); break;
                        case Toggle tg: sb.Append(tg.isOn ? " [x]" : " [ ]").Append(tg.interactable ? "" : "(disabled)"); break;
                        case Slider sl: sb.Append(" slider=").Append(F(sl.value)).Append(sl.interactable ? "" : "(disabled)"); break;
                        case Dropdown dd: sb.Append(" dropdown=").Append(dd.value).Append(' ').Append(Quote(dd.shownText)); break;
                        case InputField f: sb.Append(" input=").Append(Quote(f.text)).Append(f.isFocused ? " (focused)" : ""); break;
                    }
                }
                if (!go.components.Any(c => c is Selectable))
                {
                    if (Handles(go, EventTriggerType.PointerClick)) sb.Append(" [click]");
                    if (Handles(go, EventTriggerType.PointerEnter)) sb.Append(" [hover]");
                }
                if (sb.Length > 0) Out.WriteLine("  " + PathOf(go) + sb);
            }
        }

        static bool Handles(GameObject go, EventTriggerType type) => go.components.Any(c =>
            c is EventTrigger et ? et.triggers.Any(e => e.eventID == type)
            : type == EventTriggerType.PointerClick ? c is IPointerClickHandler : c is IPointerEnterHandler);

        static void PrintWorld(string prefix)
        {
            Debug.Line("world" + (prefix.Length > 0 ? " " + prefix : ""));
            foreach (GameObject go in HierarchyOrder(true))
            {
                if (IsUi(go) || !go.name.StartsWith(prefix, StringComparison.Ordinal)) continue;
                Vector3 p = go.transform.position;
                Out.WriteLine("  " + go.name + " (" + F(p.x) + ", " + F(p.y) + ", " + F(p.z) + ")");
            }
        }
    }
}
