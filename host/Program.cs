// The start: plays the engine's part. Loads "LanguageSelection" (or the scene its first argument names), runs frames (300,
// or the count its last argument gives), then reads commands from standard input (README.md names them). Debug.Log output
// goes to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The first argument is a scene name only when it is not a number, and the last one is
            // a frame count only when it is: "PORT 50" loads PORT and runs 50 frames, "50" loads
            // LanguageSelection and runs 50, and "PORT" alone runs 300.
            var scene = args.Length > 0 && !int.TryParse(args[0], out _) ? args[0] : "LanguageSelection";
            Start(args.Length > 0 && int.TryParse(args[args.Length - 1], out var n) ? n : 300, scene);
            string line;
            // Input ends at end of standard input, when the game asks to quit, or when the
            // application stops playing.
            while (Application.isPlaying && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // A failing command does not end the session: its exception is printed, with a
                // reflection wrapper replaced by the exception it carries.
                try { if (!Command(line)) break; }
                catch (Exception e) { Console.WriteLine("[host] " + (e is TargetInvocationException t ? t.InnerException : e)); }
            }
            // Quitting: the scripts get OnApplicationQuit and PlayerPrefs are saved in the next frame.
            Application.Quit();
            Frames(1);
            return 0;
        }

        public static void Start(int frames, string scene = "LanguageSelection")
        {
            // The scene builders are registered before the load, so LoadScene can find the name.
            Scenes.Register();
            SceneManager.LoadScene(scene);
            Frames(frames);
        }

        public static void Frames(int n)
        {
            // Each frame updates the input system before it runs the scripts, so a press queued by
            // a command is seen in that frame; the loop also stops early once the application
            // stops playing.
            for (int i = 0; i < n && Application.isPlaying; i++)
            {
                InputSystem.Update();
                Engine.RunFrame();
            }
        }

        // One command; false to quit.
        public static bool Command(string line)
        {
            // A quoted run counts as one word without its quotes, so "type \"hello world\"" yields
            // two words and "" yields an empty word.
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            // Blank lines and lines starting with # are skipped.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            // hold and release may appear anywhere in the line; release takes precedence over a
            // press.
            bool hold = words.Contains("hold"), release = words.Contains("release");
            switch (words[0])
            {
                case "quit":
                    return false;
                case "frames":
                    Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "key":
                    // Key names ignore case ("space" or "Space"); the frame run afterwards lets
                    // the scripts read the new key state.
                    var key = Keyboard.current[Enum.Parse<Key>(words[1], true)];
                    if (release) key.Release(); else key.Press(hold);
                    Frames(1);
                    break;
                case "click":
                    // An unknown button name falls back to the left button.
                    var button = (words.Length > 1 ? words[1] : "left") switch { "right" => Mouse.current.rightButton, "middle" => Mouse.current.middleButton, _ => Mouse.current.leftButton };
                    if (release) button.Release(); else button.Press(hold);
                    Frames(1);
                    break;
                case "action":
                    // The action is looked up as MAP/ACTION in each live action asset in turn, and
                    // the first asset that has it is used.
                    var action = Engine.LiveObjects.OfType<InputActionAsset>().Select(a => a.FindAction(words[1])).FirstOrDefault(a => a != null);
                    if (action == null) { Console.WriteLine($"[host] no input action {words[1]}"); break; }
                    // The value is the first word after the name that is not "hold": "action
                    // Player/Move 0,1 hold" presses with the Vector2 (0,1), and a press with no
                    // value word passes null.
                    if (release) action.Release(); else action.Press(ActionValue(words.Skip(2).FirstOrDefault(w => w != "hold")), hold);
                    Frames(1);
                    break;
                case "pointer":
                    var position = (Vector2)ActionValue(words[1]);
                    // The delta is the step from the previous position: moving from (100,100) to
                    // (130,90) sets a delta of (30,-10).
                    Mouse.current.delta.Set(position - Mouse.current.position.ReadValue());
                    Mouse.current.position.Set(position);
                    Frames(1);
                    break;
                case "type":
                    var field = EventSystem.current?.currentSelectedGameObject?.GetComponent<TMPro.TMP_InputField>();
                    if (field == null) { Console.WriteLine("[host] no input field selected"); break; }
                    // The text goes in over the selection (all of it once the field is activated), the caret at the end.
                    int from = Math.Min(field.selectionAnchorPosition, field.selectionFocusPosition);
                    // Example: with text "abc", anchor 1 and focus 3, the two selected characters
                    // are removed and "XY" is inserted at index 1, giving "aXY"; the words are
                    // joined by single spaces.
                    field.text = field.text.Remove(from, Math.Abs(field.selectionFocusPosition - field.selectionAnchorPosition)).Insert(from, string.Join(" ", words.Skip(1)));
                    field.MoveTextEnd(false);
                    Frames(1);
                    break;
                case "call":
                    // Unlike input commands, call runs no frame; use frames afterwards to see its
                    // effects.
                    Call(words[1], words[2], words.Skip(3).ToArray());
                    break;
                case "list":
                    List(words.Length > 1 ? words[1] : null);
                    break;
                default:
                    Console.WriteLine("[host] commands: frames N | key KEY [hold|release] | click [left|right|middle] [hold|release] | pointer X,Y | action MAP/ACTION [VALUE] [hold|release] | type TEXT | call TYPE[@TEXT] METHOD [ARGS] | list [TEXT] | quit");
                    break;
            }
            return true;
        }

        static object ActionValue(string word)
        {
            if (word == null) return null;
            var xy = word.Split(',');
            // Numbers parse with the invariant culture, so "." is the decimal mark; "x,y" gives a
            // Vector2 and anything else a float.
            if (xy.Length == 2) return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        // What a button's wired listener does: a public method of the live object of a type (or a static one).
        public static object Call(string typeName, string methodName, params string[] args)
        {
            // The text after @ narrows the search for the live object (see Live).
            var at = typeName.Split('@');
            var type = Scenes.FindType(at[0]) ?? throw new ArgumentException($"no type {at[0]} in the build");
            // A candidate must accept the argument count between its required and total parameter
            // counts; candidates with fewer parameters come first, then those taking no
            // UnityEngine.Object parameter.
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == methodName && !m.IsGenericMethodDefinition && args.Length <= m.GetParameters().Length && args.Length >= m.GetParameters().Count(p => !p.IsOptional))
                .OrderBy(m => m.GetParameters().Length).ThenBy(m => m.GetParameters().Any(p => typeof(Object).IsAssignableFrom(p.ParameterType))).ToArray();
            if (methods.Length == 0) throw new ArgumentException($"no public method {typeName}.{methodName} taking {args.Length} arguments");
            MethodInfo method = null;
            object[] values = null;
            // If the arguments fail to convert for one overload, the next is tried; the filter
            // lets the last overload's conversion error through to the caller.
            foreach (var m in methods)
            {
                try { values = m.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray(); method = m; break; }
                catch (Exception) when (m != methods[methods.Length - 1]) { }
            }
            object target = null;
            // Only instance methods need a live object; a static method is invoked with a null
            // target.
            if (!method.IsStatic)
            {
                target = Live(type, at.Length > 1 ? at[1] : null) ?? throw new ArgumentException($"no live {typeName}");
            }
            object result;
            // An exception the method raises is logged as the engine logs one from a button's listener.
            try { result = method.Invoke(target, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target as Object); return null; }
            // A returned IEnumerator is started as a coroutine on the target, so its steps run
            // over the following frames.
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            else if (method.ReturnType != typeof(void)) Console.WriteLine($"[host] {typeName}.{methodName} returned {result ?? "null"}");
            return result;
        }

        // The live object of a type (an active one first); with TEXT, one whose scene or object path holds it.
        // TEXT#N: the Nth of them (from 0), for copies of one template that share a path.
        static Object Live(Type type, string text = null)
        {
            // "Panel#2" gives n 2 and the text "Panel"; "Panel#0" strips the suffix with n 0; a
            // suffix that is not a number stays part of the text.
            int n = text != null && text.LastIndexOf('#') is int hash and >= 0 && int.TryParse(text.Substring(hash + 1), out var nth) ? nth : 0;
            if (n > 0 || text?.EndsWith("#0") == true) text = text.Substring(0, text.LastIndexOf('#'));
            // The text is matched case-insensitively against "scene/root/.../object", so a scene
            // name works too; active objects sort first and keep their order otherwise, then n of
            // them are skipped.
            return Engine.LiveObjects.Where(type.IsInstanceOfType).Where(o => text == null || o is Component c && (c.gameObject.scene.name + "/" + Path(c.transform)).Contains(text, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(o => o is Component c && c.gameObject.activeInHierarchy).Skip(n).FirstOrDefault();
        }

        static object Convert(string word, Type type)
        {
            // The literal word null passes a null argument.
            if (word == "null") return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) return word;
            if (type.IsEnum) return Enum.Parse(type, word, true);
            // Colour takes "r,g,b" or "r,g,b,a", with alpha 1 when it is left out: "1,0,0" is
            // opaque red.
            if (type == typeof(Color)) { var c = word.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray(); return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f); }
            // "TYPE@TEXT" picks a live object of that type; a word that names no type falls back
            // to any live object of the parameter's type, and its text is not used as a filter.
            if (typeof(Object).IsAssignableFrom(type)) { var at = word.Split('@'); return Live(Scenes.FindType(at[0]) ?? type, at.Length > 1 ? at[1] : null); }
            // A pointer event as the event system sends it: the mouse's position and button, over the object the word names.
            if (type == typeof(PointerEventData)) return new PointerEventData(EventSystem.current) { position = Mouse.current.position.ReadValue(),
                button = Mouse.current.rightButton.isPressed ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left,
                pointerCurrentRaycast = new RaycastResult { gameObject = (Convert(word, typeof(Component)) as Component)?.gameObject } };
            // Numbers, booleans and other convertible types parse with the invariant culture.
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        static void List(string text)
        {
            // The loaded scenes are printed before the objects, with the active scene marked.
            for (int i = 0; i < SceneManager.sceneCount; i++)
                Console.WriteLine($"scene {SceneManager.GetSceneAt(i).name}{(SceneManager.GetSceneAt(i) == SceneManager.GetActiveScene() ? " (active)" : "")}");
            foreach (var go in Engine.LiveObjects.OfType<GameObject>())
            {
                var line = $"[{go.scene.name}] {Path(go.transform)}{(go.activeInHierarchy ? "" : " (inactive)")}: {string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name))}";
                // The filter matches the whole printed line, so a component name such as Camera
                // finds every object that carries it.
                if (text == null || line.Contains(text, StringComparison.OrdinalIgnoreCase)) Console.WriteLine(line);
            }
        }

        /// <summary>
        /// The path runs from the root down to the object's own name.
        /// </summary>
        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
