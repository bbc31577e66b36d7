// The host's part (what Unity does with the game's scene): builds the main object, states the few
// scene values the scripts depend on, runs frames and turns typed commands into what a user does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static GameObject Main;

    /// <summary>Creates the main object as the scene holds it and loads it; Start runs on the first frame.</summary>
    public static GameObject Load()
    {
        Engine.Reset();
        Main = Engine.CreateSceneObject("Main");
        Main.AddComponent<Camera>();
        Main.AddComponent<AudioListener>();
        Game game = Main.AddComponent<Game>();
        Main.AddComponent<Menus>();
        Engine.AddToScene(Main);
        return Main;
    }

    /// <summary>Runs one typed command; returns false on "quit".</summary>
    public static bool Command(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "frames": Engine.RunFrames(int.Parse(words[1])); break;
            case "tap": Engine.Tap(float.Parse(words[1]), float.Parse(words[2])); Engine.RunFrames(2); break;
            case "click":
                Button button = Active<Button>().FirstOrDefault(b => b.name == words[1]);
                if (button == null) output.WriteLine("no button " + words[1]); else { button.onClick.Invoke(); Engine.RunFrame(); }
                break;
            case "send": Send(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); Engine.RunFrame(); break;
            case "type":
                InputField field = Active<InputField>().FirstOrDefault(f => f.name == words[1]);
                if (field == null) output.WriteLine("no field " + words[1]); else { field.text = words.Length > 2 ? words[2] : ""; Engine.RunFrame(); }
                break;
            case "show":
                foreach (Text text in Active<Text>().Where(t => !string.IsNullOrEmpty(t.text)))
                    output.WriteLine(text.name + ": " + text.text.Replace("\n", " / "));
                break;
            case "quit": return false;
            default: output.WriteLine("commands: frames N | tap X Y | click NAME | send METHOD [ARG] | type NAME TEXT | show | quit"); break;
        }
        return true;
    }

    // What a scene button's persistent listener does: call a method of the main object, its argument given in the editor.
    static void Send(string method, string arg)
    {
        MethodInfo m = Main.GetComponents<MonoBehaviour>().Select(c => c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            .FirstOrDefault(x => x != null);
        ParameterInfo[] ps = m == null ? new ParameterInfo[0] : m.GetParameters();
        if (arg == null || ps.Length == 0) Main.SendMessage(method);
        else Main.SendMessage(method, Convert.ChangeType(arg, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture));
    }

    static T[] Active<T>() where T : Component =>
        Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();
}
