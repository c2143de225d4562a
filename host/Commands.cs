// The user's acts typed into the start: a key press, a button's click (the public handler the button
// would call, on the active object of that type), a press on a button whose listeners the code adds,
// waiting, looking at the screens, quitting.
using System;
using System.Linq;
using System.Reflection;
using OffroadSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        public static bool Run(string line)
        {
            // At most three words, so a click argument keeps its spaces: "click A.B hello world"
            // passes "hello world".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank line is not an error; true keeps the session going.
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "quit":
                    // False is the only result that ends the session.
                    return false;
                // Seconds parse with the invariant culture, so "0.5" reads the same on any locale.
                // "wait 1" runs about 50 frames of 0.02 s.
                case "wait":
                    // Frames are paced so that work in the background (a download) goes on meanwhile.
                    for (float t = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture); t > 0f; t -= EngineLoop.FrameTime)
                    {
                        EngineLoop.Frame();
                        System.Threading.Thread.Sleep(1);
                    }
                    break;
                case "key":
                    // Key names match KeyCode ignoring case, and an unknown name throws. One frame
                    // follows so that Update sees the press.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    EngineLoop.Frame();
                    break;
                case "click":
                    Click(words[1], words.Length > 2 ? words[2] : null);
                    EngineLoop.Frame();
                    break;
                case "press":
                    Press(words[1]);
                    EngineLoop.Frame();
                    break;
                case "look":
                    Look();
                    break;
                default:
                    Console.WriteLine("? key <KeyCode> | click <Type>.<Method> [arg] | press <Button> | wait <seconds> | look | quit");
                    break;
            }
            return true;
        }

        public static void Click(string handler, string arg)
        {
            // The last dot splits type from method: "Ns.Type.Method" gives type "Ns.Type", so
            // namespaced names work.
            int dot = handler.LastIndexOf('.');
            string typeName = handler.Substring(0, dot), methodName = handler.Substring(dot + 1);
            // Types come only from the assembly holding GUIController. They match by short or full
            // name, and the first match wins.
            Type type = typeof(GUIController).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            var target = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
            if (target == null)
            {
                Console.WriteLine("No active " + typeName);
                return;
            }
            // Overloads are told apart only by parameter count: one parameter when an argument is
            // given, none otherwise.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null)
            {
                Console.WriteLine("No handler " + handler + (arg == null ? "()" : "(arg)"));
                return;
            }
            object[] args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
            // Only exceptions thrown by the handler are caught and printed. A failed argument
            // conversion reaches the caller.
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Console.WriteLine("Error: " + e.InnerException); }
        }

        /// <summary>A pointer click on the active button or toggle of that name: it calls what the code wired to it.</summary>
        public static void Press(string name)
        {
            var data = new PointerEventData(null);
            // Buttons are searched before toggles, so a button wins when a toggle has the same
            // name.
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
            if (button != null) button.OnPointerClick(data);
            else
            {
                Toggle toggle = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.gameObject.name == name);
                if (toggle != null) toggle.OnPointerClick(data);
                else Console.WriteLine("No active button " + name);
            }
        }

        static object Convert(string arg, Type type)
        {
            // Enums parse by name ignoring case. Anything else goes through ChangeType with the
            // invariant culture.
            if (type.IsEnum) return Enum.Parse(type, arg, true);
            return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void Look()
        {
            foreach (GUIScreen screen in UnityEngine.Object.FindObjectsOfType<GUIScreen>())
            {
                Console.WriteLine("[" + screen.GetType().Name + "]");
                foreach (Text text in screen.GetComponentsInChildren<Text>())
                    if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("  " + text.gameObject.name + ": " + text.text);
                foreach (Slider slider in screen.GetComponentsInChildren<Slider>())
                    Console.WriteLine("  " + slider.gameObject.name + ": " + slider.value.ToString("0.##"));
                string buttons = string.Join(", ", screen.GetComponentsInChildren<Button>()
                    .Select(b => b.gameObject.name + (b.interactable ? "" : " (disabled)")));
                // A screen without buttons prints no buttons line.
                if (buttons.Length > 0) Console.WriteLine("  buttons: " + buttons);
            }
            // Texts shown outside the screens (the level download's progress, the rate-us canvas).
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.GetComponentInParent<GUIScreen>() == null && !string.IsNullOrEmpty(text.text))
                    Console.WriteLine("  " + text.transform.root.name + "/" + text.gameObject.name + ": " + text.text);
        }
    }
}
