// The host's loop: loads one scene into the engine stand-in and acts on its screen from text
// commands, as a person would: click, type, pick, key, mouse, wait, show, and the file dialog's
// answer. Anything a command cannot act on is said, not acted on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Crosstales.FB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples.FancyScrollViewExample02;

namespace Player
{
    /// <summary>
    /// Drives one loaded scene from text commands and writes every reply, error and reminder to the
    /// writer it was given. A new Host has no scene until Load is called.
    /// </summary>
    public class Host
    {
        private readonly TextWriter output;

        public Host(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>
        /// Null until Load runs; each Load replaces it with a freshly built scene.
        /// </summary>
        public Scene Scene { get; private set; }

        /// <summary>Builds and wakes a scene ("tool", "classic" or "vr") in the run folder.</summary>
        public void Load(string sceneName, string runFolder)
        {
            // The order matters. The engine is reset to the run folder first, then leftover static
            // state and the file dialog are cleared, and the placeholder kid pictures are written
            // before Scene.Build wakes any script that may look for them.
            Engine.Reset(runFolder);
            Unload();
            FileBrowser.Reset();
            // One picture per AnimatorController.Character value, named 0.png, 1.png and so on.
            // Existing files are left as they are.
            Data.WriteResources(Scene.KidCount);
            Scene = Scene.Build(sceneName);
        }

        /// <summary>
        /// What the engine's play-mode start does: scripts' static state starts empty in each run.
        /// </summary>
        private static void Unload()
        {
            // Scans every type in the assembly that holds LocalizationManager and the assembly
            // that holds FileBrowser.
            foreach (Type t in typeof(LocalizationManager).Assembly.GetTypes().Concat(typeof(FileBrowser).Assembly.GetTypes()))
            {
                // Open generic types are skipped because their static fields cannot be read or set
                // through reflection.
                if (t.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Only writable static fields holding a delegate or an engine object are
                    // cleared, such as events, callbacks and singleton instances. Constants,
                    // readonly fields and plain values such as numbers, strings or collections are
                    // kept from the previous run.
                    if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
                    {
                        f.SetValue(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one command per line until the input ends or a script asks to quit, then shuts the
        /// engine down and says which of the two ended the run.
        /// </summary>
        public void Run(TextReader input)
        {
            string line;
            // The quit flag is tested before the next read, so a command that quits stops the loop
            // without reading another line.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                Execute(line);
            }
            Engine.Shutdown();
            output.WriteLine(Engine.QuitRequested ? "the program has quit" : "end of input");
        }

        public void Execute(string line)
        {
            // Blank lines and lines starting with # are ignored, so a command file can carry its
            // own notes.
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }
            // The line is split only at the first space, so the argument keeps its own spaces. For
            // example, "type Panel/inputName1 Ann Lee" gives the command "type" and the argument
            // "Panel/inputName1 Ann Lee".
            string[] parts = line.Split(' ', 2);
            string command = parts[0];
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            // Records how many script errors existed before this command, so that only the errors
            // this command raised are reported below.
            int errors = Engine.Errors.Count;
            try
            {
                switch (command)
                {
                    case "click": Click(arg); break;
                    case "type": Type(arg); break;
                    case "pick": Pick(arg); break;
                    case "key": Key(arg); break;
                    case "mouse": Mouse(arg); break;
                    case "wait": Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                    // Show only describes the screen. It does not step the engine, unlike the
                    // acting commands.
                    case "show": output.Write(Show(arg)); break;
                    case "cancel": Answer(null); break;
                    case "file": Answer(arg); break;
                    default: output.WriteLine("unknown command: " + command); break;
                }
            }
            catch (FormatException)
            {
                // Any float.Parse inside wait, pick or mouse ends up here. The whole argument is
                // echoed, not just the word that failed.
                output.WriteLine("not a number: " + arg);
            }
            catch (IOException e)
            {
                output.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                // Any other exception is handed to Debug.LogException and the loop goes on with
                // the next line.
                Debug.LogException(e);
            }
            foreach (Exception e in Engine.Errors.Skip(errors))
            {
                output.WriteLine("script error: " + e.Message);
            }
            // After each command except show, an open file dialog is announced, since the scene
            // waits until 'file' or 'cancel' answers it.
            if (FileBrowser.Instance.IsDialogOpen && command != "show")
            {
                output.WriteLine("file dialog open (" + FileBrowser.Instance.PendingDialog + "): answer with 'file PATH' or 'cancel'");
            }
        }

        /// <summary>
        /// A null path means the dialog was cancelled. The engine is stepped after answering, so
        /// the scripts' callbacks for the answer run before the next command.
        /// </summary>
        private void Answer(string path)
        {
            if (!FileBrowser.Instance.IsDialogOpen)
            {
                output.WriteLine("no file dialog is open");
                return;
            }
            FileBrowser.Instance.Answer(path);
            Engine.Step();
        }

        // ------------------------------------------------------------ actions

        private void Click(string path)
        {
            GameObject go = Reach(path);
            if (go == null) return;
            var button = go.GetComponent<Button>();
            // A Button whose component is disabled counts as no button at all. A present but
            // non-interactable one gets its own message.
            if (button == null || !button.enabled)
            {
                output.WriteLine("not a button: " + path);
                return;
            }
            if (!button.interactable)
            {
                output.WriteLine("button disabled: " + path);
                return;
            }
            // Pressing only queues the click's effects. Engine.Step runs a frame so the scripts
            // react before the next command.
            button.Press();
            Engine.Step();
        }

        private void Type(string arg)
        {
            // The first word is the path and the rest is the text. With no text the field is
            // emptied. A literal \n becomes a line break, so "type Form/inputAtakaText a\nb"
            // stores "a", a newline and "b".
            string[] parts = arg.Split(' ', 2);
            GameObject go = Reach(parts[0]);
            if (go == null) return;
            var field = go.GetComponent<TMP_InputField>();
            if (field == null)
            {
                output.WriteLine("not a text field: " + parts[0]);
                return;
            }
            if (!field.interactable)
            {
                output.WriteLine("text field locked: " + parts[0]);
                return;
            }
            field.text = parts.Length > 1 ? parts[1].Replace("\\n", "\n") : string.Empty;
            // Setting text does not end the edit, so onEndEdit is raised here as it would be when
            // a person leaves the field.
            field.onEndEdit.Invoke(field.text);
            Engine.Step();
        }

        private void Pick(string arg)
        {
            // Exactly two words are required. When the path cannot be reached, Reach has already
            // said why, so the usage line is printed only for a wrong word count.
            string[] parts = arg.Split(' ');
            GameObject go = parts.Length == 2 ? Reach(parts[0]) : null;
            if (go == null)
            {
                if (parts.Length != 2) output.WriteLine("usage: pick PATH N");
                return;
            }
            // N is read as a number once and truncated for the index-based targets. "pick X 2.7"
            // selects dropdown option 2 or page 2, while a slider gets 2.7.
            float n = float.Parse(parts[1], CultureInfo.InvariantCulture);
            // Targets are tried in this order: dropdown, slider, ScrollSnap, Example02. A
            // non-interactable dropdown or slider falls through to the later checks and, if none
            // match, to "nothing to pick on".
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown && dropdown.interactable) dropdown.value = (int)n;
            else if (go.GetComponent<Slider>() is Slider slider && slider.interactable) slider.value = n;
            else if (go.GetComponent<ScrollSnap>() is ScrollSnap snap) snap.ChangePage((int)n);
            else if (go.GetComponent<Example02>() is Example02 scroller) scroller.SetPage((int)n);
            else
            {
                output.WriteLine("nothing to pick on: " + parts[0]);
                return;
            }
            Engine.Step();
        }

        private void Key(string arg)
        {
            // Key names match KeyCode members without regard to case, so "key escape" presses
            // KeyCode.Escape. Enum.TryParse also accepts a plain number.
            if (!Enum.TryParse(arg, true, out KeyCode key))
            {
                output.WriteLine("unknown key: " + arg);
                return;
            }
            Input.PressKey(key);
            Engine.Step();
        }

        /// <summary>mouse down|drag|up PATH [X Y]: the pointer moves to X Y (screen pixels) first.</summary>
        private void Mouse(string arg)
        {
            string[] parts = arg.Split(' ');
            // Maps each verb to the message name that Engine.SendMessage delivers to the object's
            // scripts.
            var messages = new Dictionary<string, string> { { "down", "OnMouseDown" }, { "drag", "OnMouseDrag" }, { "up", "OnMouseUp" } };
            if (parts.Length < 2 || !messages.ContainsKey(parts[0]))
            {
                output.WriteLine("usage: mouse down|drag|up PATH [X Y]");
                return;
            }
            GameObject go = Reach(parts[1]);
            if (go == null) return;
            // The pointer moves only when both X and Y are given. With only one coordinate it
            // stays where it was.
            if (parts.Length >= 4)
            {
                Input.MoveMouse(new Vector3(float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture), 0));
            }
            Engine.SendMessage(go, messages[parts[0]]);
            Engine.Step();
        }

        // ------------------------------------------------------------ paths

        /// <summary>
        /// An object by its path of names from a scene root, "Menu/btnNewScenario"; "name#N" takes
        /// the N-th (from 0) of siblings with the same name. Says why when it cannot be acted on.
        /// </summary>
        private GameObject Reach(string path)
        {
            // Tells a missing object apart from one that exists but is inactive in the hierarchy.
            // Either way the caller gets null and acts on nothing.
            GameObject go = Find(path);
            if (go == null)
            {
                output.WriteLine("no such object: " + path);
            }
            else if (!go.activeInHierarchy)
            {
                output.WriteLine("not on screen: " + path);
                go = null;
            }
            return go;
        }

        public static GameObject Find(string path)
        {
            // The search starts at the scene roots and descends one name per path segment.
            IEnumerable<Transform> level = Engine.Roots.Select(g => g.transform);
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                string name = part;
                int index = 0;
                // Only a # after the first character, followed by a whole number, selects a
                // sibling. "btn#1" is the second child named btn, while "#1" or "btn#x" are taken
                // as whole names at index 0.
                int hash = part.LastIndexOf('#');
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index))
                {
                    name = part.Substring(0, hash);
                }
                // Inactive siblings count toward the index, just as they do in Show's numbering,
                // so a label printed by show can be used as a path.
                found = level.Where(t => t.gameObject.name == name).Skip(index).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                // Enumerating a Transform yields its direct children, which become the candidates
                // for the next segment.
                level = found.Cast<Transform>();
            }
            return found?.gameObject;
        }

        // ------------------------------------------------------------ the screen in words

        /// <summary>The active objects under PATH (or the whole scene) with what they show.</summary>
        public static string Show(string path = "")
        {
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(path))
            {
                // Inactive roots and everything under them are left out of the whole-scene view.
                foreach (GameObject root in Engine.Roots.Where(g => g.activeInHierarchy))
                {
                    Write(sb, root, root.name, 0);
                }
            }
            else
            {
                GameObject go = Find(path);
                if (go == null || !go.activeInHierarchy)
                {
                    // Uses the same wording as Reach, but returns it as text for the caller to
                    // write.
                    return (go == null ? "no such object: " : "not on screen: ") + path + "\n";
                }
                Write(sb, go, go.name, 0);
            }
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, GameObject go, string label, int depth)
        {
            // Each level is indented two more spaces. Components that Describe returns null for
            // add nothing to the line.
            sb.Append(' ', depth * 2).Append(label);
            foreach (Component c in go.GetComponents<Component>())
            {
                string what = Describe(c);
                if (what != null)
                {
                    sb.Append(' ').Append(what);
                }
            }
            sb.Append('\n');
            // Counts same-named siblings, inactive ones included, so #N here matches the index
            // Find uses.
            var seen = new Dictionary<string, int>();
            foreach (Transform child in go.transform)
            {
                string name = child.gameObject.name;
                seen[name] = seen.TryGetValue(name, out int n) ? n + 1 : 0;
                // activeSelf is tested per child. An inactive child and its whole subtree are not
                // listed, though they still advance the numbering.
                if (child.gameObject.activeSelf)
                {
                    // A name gets #N when any sibling shares it. Children "tick", "btn", "btn" are
                    // listed as "tick", "btn#0", "btn#1", and unique names stay plain.
                    Write(sb, child.gameObject, seen[name] > 0 || go.transform.Cast<Transform>().Count(t => t.gameObject.name == name) > 1 ? name + "#" + seen[name] : name, depth + 1);
                }
            }
        }

        private static string Describe(Component c)
        {
            // Only the first matching case applies to each component, so the order of cases
            // decides which guarded pattern wins.
            switch (c)
            {
                case TMP_InputField f:
                    return "[input" + (f.interactable ? "" : ", locked") + ": \"" + f.text + "\"]";
                case TMP_Dropdown d:
                    // Shows the option index, its label when the index is in range, and the count.
                    // For example, [dropdown: 1 "Gym" of 5].
                    return "[dropdown: " + d.value + (d.value >= 0 && d.value < d.options.Count ? " \"" + d.options[d.value].text + "\"" : "") + " of " + d.options.Count + "]";
                // GetComponentInParent also checks the object itself. Text inside an input field
                // or dropdown is skipped, since their own entries already show it.
                case TMP_Text t when !(c.GetComponentInParent<TMP_InputField>() != null || c.GetComponentInParent<TMP_Dropdown>() != null):
                    // Empty text is omitted, and line breaks are written as \n so each object
                    // stays on one output line.
                    return string.IsNullOrEmpty(t.text) ? null : "\"" + t.text.Replace("\n", "\\n") + "\"";
                case Button b:
                    return b.interactable ? "[button]" : "[button, disabled]";
                case Slider s:
                    return "[slider " + s.value.ToString("0.##", CultureInfo.InvariantCulture) + " of " + s.minValue.ToString(CultureInfo.InvariantCulture) + ".." + s.maxValue.ToString("0.##", CultureInfo.InvariantCulture) + "]";
                // An image is listed by its sprite's name, which for the placeholder art is the
                // name given to Data.Sprite.
                case Image i when i.sprite != null:
                    return "(" + i.sprite.name + ")";
                case RawImage r when r.texture != null:
                    return "(" + r.texture.name + ")";
                // Alpha is shown only when it is below 1, so a fully visible group or renderer
                // adds nothing.
                case CanvasGroup g when g.alpha < 1f:
                    return "[alpha " + g.alpha.ToString("0.##", CultureInfo.InvariantCulture) + "]";
                case SpriteRenderer r when r.color.a < 1f:
                    return "[alpha " + r.color.a.ToString("0.##", CultureInfo.InvariantCulture) + "]";
                // An animator with no current state adds nothing. The talk flag is read through
                // AnimatorController.PARAM_TALK.
                case Animator a when a.CurrentState.Length > 0:
                    return "[animator: " + a.CurrentState + (a.GetBool(AnimatorController.PARAM_TALK) ? ", talking" : "") + "]";
                case UnityEngine.Video.VideoPlayer v:
                    return "[video " + v.time.ToString("0.##", CultureInfo.InvariantCulture) + " s" + (v.isPlaying ? ", playing" : ", paused") + "]";
                case AudioSource a when a.clip != null:
                    return "[audio " + a.clip.name + (a.isPlaying ? ", playing" : ", stopped") + "]";
                default:
                    return null;
            }
        }
    }
}
