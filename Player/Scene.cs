// The host's scene: what the engine's scene file and inspector would give. Builds the objects of
// one scene, assigns the references that the inspector would, and wakes them in order (shared
// managers first, as the project's script order needs). The parts of each scene are in Scenes/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public partial class Scene
    {
        /// <summary>One kid for each value of AnimatorController.Character.</summary>
        public static int KidCount => Enum.GetValues(typeof(AnimatorController.Character)).Length;

        /// <summary>
        /// The name passed to Build. BuildShared reads it to decide whether the flag language
        /// button is made.
        /// </summary>
        public readonly string Name;
        /// <summary>
        /// Roots are created inactive and collected in creation order. Build activates them in this
        /// order, so the shared "Managers" root comes first.
        /// </summary>
        private readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>Holds the prefabs: inactive, so nothing in it wakes.</summary>
        public readonly Transform Prefabs;

        /// <summary>
        /// Filled by BuildShared with one Character per enum value, in enum order. BuildClassic
        /// reads Kids[0] to find the World root.
        /// </summary>
        public readonly List<Character> Kids = new List<Character>();

        /// <summary>
        /// The prefab holder is deactivated at once and is not added to roots, so components placed
        /// under it never wake.
        /// </summary>
        private Scene(string name)
        {
            Name = name;
            Prefabs = new GameObject("[prefabs]").transform;
            Prefabs.gameObject.SetActive(false);
        }

        public static Scene Build(string name)
        {
            var scene = new Scene(name);
            // The vr scene runs its managers in VR mode and the other scenes in TOOL mode. Shared
            // parts are built before the scene's own parts.
            scene.BuildShared(name == "vr" ? EnumsHolder.AppMode.VR : EnumsHolder.AppMode.TOOL);
            switch (name)
            {
                case "tool": scene.BuildTool(); break;
                case "classic": scene.BuildClassic(); break;
                case "vr": scene.BuildVr(); break;
                // Unknown names throw. Program only passes tool, classic or vr.
                default: throw new ArgumentException("no scene named " + name);
            }
            // Activation happens only after every reference has been set, so scripts see a
            // complete scene when they wake.
            foreach (GameObject root in scene.roots)
            {
                root.SetActive(true);
            }
            return scene;
        }

        // ------------------------------------------------------------ building blocks

        /// <summary>A root object; it wakes when the whole scene is built.</summary>
        protected Transform Root(string name)
        {
            // Created inactive, so components added while building stay asleep until Build
            // activates the root.
            var go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go.transform;
        }

        protected static Transform Child(Transform parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            // Passing false keeps the child's local position at its default instead of preserving
            // a world position.
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go.transform;
        }

        protected static T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            return Child(parent, name, active).gameObject.AddComponent<T>();
        }

        /// <summary>A prefab: an object under the inactive prefab holder.</summary>
        protected T Prefab<T>(string name) where T : Component
        {
            return Add<T>(Prefabs, name);
        }

        protected static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            var t = Add<TextMeshProUGUI>(parent, name);
            t.text = text;
            return t;
        }

        /// <summary>
        /// The Image is added before the Button, so the button has a graphic on its object.
        /// AreaButton sets a sprite through button.image.
        /// </summary>
        protected static Button Button(Transform parent, string name, bool active = true)
        {
            Transform t = Child(parent, name, active);
            t.gameObject.AddComponent<Image>();
            return t.gameObject.AddComponent<Button>();
        }

        /// <summary>
        /// What the inspector's references would be: for each stored field of the component that
        /// is still empty and holds an object, a child named after the field (under "under", or
        /// the component's own object) with that component. Lists are left to the scene.
        /// </summary>
        protected static T Wire<T>(T component, Transform under = null) where T : Component
        {
            // Without an explicit parent, made objects go under the component's own object.
            under = under ?? component.transform;
            // Walks up the class chain until it reaches the engine's own classes, so only fields
            // declared by scripts are filled.
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields the inspector would show are considered: public or marked
                    // SerializeField, and not NonSerialized.
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized)
                    {
                        continue;
                    }
                    // A field that already holds a live object is kept. A destroyed object tests
                    // false, so it is replaced like an empty one.
                    if (f.GetValue(component) is UnityEngine.Object existing && existing)
                    {
                        continue;
                    }
                    // Make returns null for fields that are not objects, such as lists, numbers
                    // and abstract types, so those are left for the scene to set.
                    object made = Make(f.FieldType, under, f.Name);
                    if (made != null)
                    {
                        f.SetValue(component, made);
                    }
                }
            }
            return component;
        }

        private static object Make(Type type, Transform parent, string name)
        {
            if (type == typeof(GameObject))
            {
                return Child(parent, name).gameObject;
            }
            if (!typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return Child(parent, name);
            }
            // TMP_Text and Graphic are abstract, so they are made as TextMeshProUGUI and Image.
            if (type == typeof(TMP_Text))
            {
                type = typeof(TextMeshProUGUI);
            }
            else if (type == typeof(Graphic))
            {
                type = typeof(Image);
            }
            if (type.IsAbstract)
            {
                return null;
            }
            Transform child = Child(parent, name);
            // Selectables such as buttons and toggles get an Image first, as Button() does.
            if (typeof(Selectable).IsAssignableFrom(type) && type != typeof(Image))
            {
                child.gameObject.AddComponent<Image>();
            }
            Component c = child.gameObject.AddComponent(type);
            // A made component from the scripts' own assembly is wired in turn, so its own
            // references are filled too.
            return c.GetType().Assembly == typeof(LocalizationManager).Assembly ? Wire(c) : c;
        }

        // ------------------------------------------------------------ every scene's shared parts

        public LocalizationManager Localization { get; private set; }
        public ToolWarningPanel Warning { get; private set; }
        public ToolScenarioCreationHolder Holder { get; private set; }

        private void BuildShared(EnumsHolder.AppMode mode)
        {
            // The managers root is the first root, which makes it the first to wake.
            Transform managers = Root("Managers");
            Localization = Add<LocalizationManager>(managers, "LocalizationManager");
            Localization.AppMode = mode;
            // Each database reads a single file from Data/Terms, named after the database.
            Localization.termsDatabase = Database("terms");
            Localization.warningsDatabase = Database("warnings");
            Localization.animationsDatabase = Database("animations");
            // The tool scene has its own language panel (PanelLanguage) instead of the flag button.
            if (Name != "tool")
            {
                Localization.flagIcons = new[] { Data.Sprite("flag_gr"), Data.Sprite("flag_en") };
                Localization.btnChangeLanguage = Button(managers, "btnChangeLanguage");
            }
            Add<SaveLoadManager>(managers, "SaveLoadManager");
            Holder = Add<ToolScenarioCreationHolder>(managers, "ToolScenarioCreationHolder");
            // Five placeholder scene pictures, scene_1 to scene_5. These are the same sprites
            // AreaButton and the scenario rows use.
            Holder.sceneTextures = Enumerable.Range(1, 5).Select(i => Data.Sprite("scene_" + i)).ToList();

            Transform world = Root("World");
            Add<LookAtTarget>(world, "LookAtTarget").transform.localPosition = new Vector3(0, 1.5f, -6);
            foreach (AnimatorController.Character kid in Enum.GetValues(typeof(AnimatorController.Character)))
            {
                Kids.Add(Kid(world, kid));
            }

            Transform popup = Root("Warning");
            Warning = Add<ToolWarningPanel>(popup, "ToolWarningPanel");
            // The warning panel starts hidden. It is wired under panelWarning, so the buttons Wire
            // makes are hidden and shown with it.
            Warning.panelWarning = Child(Warning.transform, "panelWarning", false).gameObject;
            Wire(Warning, Warning.panelWarning.transform);
            // This must follow Wire, because btnClosePanel, btnDelete and btnCancel exist only
            // after Wire has made them.
            Text(Warning.btnClosePanel.transform, "label").gameObject.AddComponent<LocaleItem>().key = "Okay";
            Text(Warning.btnDelete.transform, "label").gameObject.AddComponent<LocaleItem>().key = "Delete";
            Text(Warning.btnCancel.transform, "label").gameObject.AddComponent<LocaleItem>().key = "Cancel";
        }

        private static JsonTermsDatabase Database(string file)
        {
            var db = ScriptableObject.CreateInstance<JsonTermsDatabase>();
            db.name = file;
            db.jsonFiles = new[] { Data.Text(System.IO.Path.Combine(Data.Folder, "Terms", file + ".json")) };
            return db;
        }

        private Character Kid(Transform parent, AnimatorController.Character which)
        {
            // Kids stand 2 units apart: id 0 at x -3, id 1 at x -1, id 2 at x 1.
            int id = (int)which;
            Transform t = Child(parent, "Kid_" + which);
            t.localPosition = new Vector3(-3f + 2f * id, 0, 0);
            var data = ScriptableObject.CreateInstance<CharacterData>();
            data.name = which.ToString();
            data.ID = id;
            data.character = which;
            data.nameLocaleKey = which.ToString();
            data.icon = Data.Sprite("kid_" + id);
            var controller = t.gameObject.AddComponent<AnimatorController>();
            controller.animator = t.gameObject.AddComponent<Animator>();
            var character = t.gameObject.AddComponent<Character>();
            character.characterData = data;
            character.animatorController = controller;
            // The speech bubble starts hidden.
            Transform bubble = Child(t, "dialogueBox", false);
            // These fields are not public, so they are set by reflection. First throws if a field
            // name is not found.
            var fields = typeof(Character).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            fields.First(f => f.Name == "dialogueBox").SetValue(character, bubble.gameObject);
            fields.First(f => f.Name == "talkingImage").SetValue(character, Add<Image>(bubble, "talkingImage").gameObject);
            fields.First(f => f.Name == "thinkingImage").SetValue(character, Add<Image>(bubble, "thinkingImage").gameObject);
            fields.First(f => f.Name == "dialogueText").SetValue(character, Text(bubble, "dialogueText"));
            return character;
        }
    }
}
