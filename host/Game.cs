using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BubbleReaper.BubbleBehaviours;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BubbleReaper.Host
{
    /// <summary>
    /// Starts the game the way the lost scene did and runs it frame by frame from text commands;
    /// the console program and the tests both go through here. Everything is printed through
    /// EngineHost.Output.
    /// </summary>
    public static class Game
    {
        public const int DefaultSeed = 1;
        public static readonly string DefaultPrefsPath = Path.Combine(Path.GetTempPath(), "bubble-reaper-prefs.txt");

        /// <summary>
        /// A fresh start, as a new process would have: empty engine, the scripts' statics back at
        /// their initial values, seeded randomness, the stored preferences, and the working
        /// directory at the program's folder, where the level data lies under the relative paths
        /// of LevelEditorSettings.
        /// </summary>
        public static void Start(string prefsPath, int seed)
        {
            EngineHost.Reset();
            resetScriptStatics();
            Random.InitState(seed);
            PlayerPrefs.Load(prefsPath);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            SceneBuilder.Build();
            Vector3 low = Camera.main.ScreenToWorldPoint(Vector3.zero);
            Vector3 high = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            EngineHost.Output(string.Format(CultureInfo.InvariantCulture, "screen {0} x {1} pixels shows the world from ({2}, {3}) to ({4}, {5})",
                Screen.width, Screen.height, low.x, low.y, high.x, high.y));
        }

        /// <summary>
        /// Runs one command; false once the game has ended (quit, Application.Quit or a scene
        /// change). Pointer and key commands each run one frame with their input; click calls the
        /// button at once and runs no frame.
        /// </summary>
        public static bool Execute(string commandLine)
        {
            string[] words = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    break;
                case "frames":
                    for (int i = int.Parse(words[1]); i > 0 && !ended(); i--)
                    {
                        EngineHost.Step();
                    }
                    break;
                case "touch":
                case "move":
                case "release":
                    EngineHost.SetPointer(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0), words[0] != "release");
                    EngineHost.Step();
                    break;
                case "key" when argument == "escape":
                    EngineHost.PressKey(KeyCode.Escape);
                    EngineHost.Step();
                    break;
                case "click":
                    click(argument);
                    break;
                case "look":
                    foreach (GameObject top in argument == null ? EngineHost.RootObjects() : active().Where(o => o.name == argument).Take(1))
                    {
                        look(top, 0);
                    }
                    break;
                case "quit":
                    return false;
                default:
                    EngineHost.Output("unknown command: " + commandLine);
                    break;
            }
            return !ended();
        }

        static bool ended()
        {
            return Application.quitRequested || SceneManager.requestedScene != null;
        }

        /// <summary>
        /// Every active object, depth first in drawing order.
        /// </summary>
        public static IEnumerable<GameObject> active()
        {
            return EngineHost.RootObjects().Where(o => o.activeSelf).SelectMany(below);
        }

        static IEnumerable<GameObject> below(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    foreach (GameObject inner in below(child.gameObject))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// Clicks the topmost active button named NAME, or else the one showing the text NAME (a
        /// level number on the map).
        /// </summary>
        static void click(string name)
        {
            List<Button> buttons = active().Select(o => o.GetComponent<Button>()).Where(b => b != null && b.enabled).ToList();
            Button button = buttons.LastOrDefault(b => b.name == name || b.name == name + "(Clone)")
                ?? buttons.LastOrDefault(b => b.GetComponentsInChildren<Text>().Any(t => t.text == name));
            if (button == null)
            {
                EngineHost.Output("no active button " + name);
                return;
            }
            button.onClick.Invoke();
        }

        static void look(GameObject go, int depth)
        {
            if (!go.activeSelf)
            {
                return;
            }
            string line = new string(' ', 2 * depth) + go.name;
            Text text = go.GetComponent<Text>();
            if (text != null)
            {
                line += " \"" + text.text + "\"";
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
            {
                line += " [" + image.sprite.name + "]";
            }
            if (image != null && image.fillAmount < 1)
            {
                line += string.Format(CultureInfo.InvariantCulture, " fill {0:0.00}", image.fillAmount);
            }
            if (go.GetComponent<Bubble>() != null)
            {
                line += string.Format(CultureInfo.InvariantCulture, " at ({0:0.00}, {1:0.00})", go.transform.position.x, go.transform.position.y);
            }
            EngineHost.Output(line);
            foreach (Transform child in go.transform)
            {
                look(child.gameObject, depth + 1);
            }
        }

        static Dictionary<FieldInfo, object> initialStatics;

        /// <summary>
        /// Puts the static fields of the game's scripts back to their values at the first start
        /// (singletons, request flags, counters, paths); collections made by initialisers are
        /// kept as they are.
        /// </summary>
        static void resetScriptStatics()
        {
            initialStatics ??= typeof(OmniController).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<"))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .ToDictionary(f => f, f => f.GetValue(null));
            foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
            {
                if (field.Value == null || field.Value is string || field.Key.FieldType.IsValueType)
                {
                    field.Key.SetValue(null, field.Value);
                }
            }
        }
    }
}
