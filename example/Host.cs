// The host's frame loop and typed commands (see README): wait, click, set, down, up, type, press,
// send, show, quit.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Execute parses one command line and dispatches it. Commands that act on a scene find objects by
/// active path and then run one frame, while Wait drives Engine.Step at the pace set by Paced.
/// </summary>
public class Host
{
    /// <summary>Frames run paced to real time unless a test asks for them unpaced.</summary>
    public bool Paced = true;

    /// <summary>Starts the engine clean, with the scenes and prefabs registered.</summary>
    public void Boot(string persistentDataPath = null)
    {
        // Engine.Reset runs before the three Register calls, so the scenes and prefabs go into a
        // freshly reset engine.
        Engine.Reset(persistentDataPath);
        MenuScene.Register();
        GamePlayScene.Register();
        ToolScenes.Register();
    }

    public void Start(string scene)
    {
        Engine.LoadScene(scene);
        // One frame runs right after loading, before any command is read.
        Engine.Step();
    }

    /// <summary>Runs frames for the given seconds of real time (1/60 s each).</summary>
    public void Wait(float seconds)
    {
        var clock = Stopwatch.StartNew();
        // Waits run at 60 frames per second, rounded: 0.5 s gives 30 frames and 1/60 s gives one.
        int frames = (int)Math.Round(seconds * 60);
        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
        {
            try { Engine.Step(); }
            catch (Exception e) { Console.WriteLine(e); }
            if (!Paced) continue;
            // This is how far the clock is ahead of the due time of frame i + 1. If frame 0 ends
            // at 5 ms, it sleeps 16.67 - 5, cut to 11 ms. When it is late, it does not sleep and
            // skips no frames.
            int ahead = (int)((i + 1) * 1000.0 / 60 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    /// <summary>Runs one command line; false once the host should stop.</summary>
    public bool Execute(string line)
    {
        int hash = line.IndexOf('#');
        // A # anywhere starts a comment, so no argument, typed text included, can hold one.
        if (hash >= 0) line = line.Substring(0, hash);
        line = line.Trim();
        if (line.Length == 0) return true;
        // Only the first space splits, so the rest keeps its inner spaces.
        string[] parts = line.Split(' ', 2);
        string cmd = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (cmd)
            {
                case "quit": return false;
                case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                // click, set and send run one frame after acting; down, up, type and press run
                // none.
                case "click": Click(rest); Wait(1 / 60f); break;
                case "set": Set(rest); Wait(1 / 60f); break;
                case "down": Input.SetKey(Enum.Parse<KeyCode>(rest), true); break;
                case "up": Input.SetKey(Enum.Parse<KeyCode>(rest), false); break;
                case "type":
                    string[] t = rest.Split(' ', 2);
                    // The first word is the int passed to GUI.Type, and the rest of the line is
                    // the text.
                    GUI.Type(int.Parse(t[0]), t.Length > 1 ? t[1] : "");
                    break;
                case "press": GUI.Press(rest); break;
                case "send": Send(rest); Wait(1 / 60f); break;
                case "show": Console.Write(Show()); break;
                default: Console.WriteLine("unknown command: " + cmd); break;
            }
        }
        catch (Exception e) { Console.WriteLine(e is TargetInvocationException ti ? ti.InnerException : e); }
        // This is false once a command or frame has asked the engine to quit.
        return !Engine.QuitRequested;
    }

    static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);

    public void Click(string path)
    {
        GameObject go = Find(path);
        Toggle toggle = go.GetComponent<Toggle>();
        // A toggle is flipped by setting isOn, not through a click event.
        if (toggle != null) { toggle.isOn = !toggle.isOn; return; }
        Button button = go.GetComponent<Button>() ?? throw new ArgumentException(path + " is no button or toggle");
        button.onClick.Invoke();
    }

    public void Set(string args)
    {
        // The value follows the last space, so the object path may hold spaces. With no space,
        // Substring gets -1 and throws, and Execute prints the error.
        int space = args.LastIndexOf(' ');
        GameObject go = Find(args.Substring(0, space));
        string value = args.Substring(space + 1);
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) toggle.isOn = bool.Parse(value);
        else go.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>The methods that a scene wires to an event: the only ones that send calls.</summary>
    static readonly MethodInfo[] Wired = { typeof(GamePlayScript).GetMethod("jumpTo") };

    /// <summary>Calls a method that a scene wires to an event on the object's scripts, as that wiring would.</summary>
    public void Send(string args)
    {
        string[] p = args.Split(' ', 3);
        GameObject go = Find(p[0]);
        string arg = p.Length > 2 ? p[2].Trim().Trim('"') : null;
        bool called = false;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            // The script's exact type must declare the method, so a subclass of GamePlayScript
            // does not match.
            MethodInfo m = Array.Find(Wired, w => w.DeclaringType == mb.GetType() && w.Name == p[1]);
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            // The argument is converted to the first parameter's type with invariant culture. A
            // missing argument is passed as null.
            object[] values = ps.Length == 0 ? null : new[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
            m.Invoke(mb, values);
            called = true;
        }
        if (!called) throw new ArgumentException("no method " + p[1] + " wired to an event on " + p[0]);
    }

    /// <summary>The active scene, every active object under each Canvas, then what OnGUI drew.</summary>
    public string Show()
    {
        var s = new System.Text.StringBuilder();
        s.AppendLine("scene " + SceneManager.GetActiveScene().name);
        foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
            Describe(canvas.transform, 0, s);
        foreach (var (rect, tex) in GUI.Drawn)
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "gui {0} at ({1:0}, {2:0}) {3:0}x{4:0}", tex == null ? "-" : tex.name, rect.x, rect.y, rect.width, rect.height));
        return s.ToString();
    }

    static void Describe(Transform t, int depth, System.Text.StringBuilder s)
    {
        GameObject go = t.gameObject;
        // An inactive object hides its whole subtree.
        if (!go.activeInHierarchy) return;
        var line = new List<string> { new string(' ', depth * 2) + go.name };
        Text text = go.GetComponent<Text>();
        if (text != null) line.Add("text=\"" + text.text.Replace("\n", "\\n") + "\"");
        RawImage raw = go.GetComponent<RawImage>();
        if (raw != null && raw.enabled)
        {
            // The shown alpha is the colour's alpha times the CanvasRenderer's, or the colour's
            // alone when there is no CanvasRenderer.
            float alpha = raw.color.a * (go.GetComponent<CanvasRenderer>()?.GetAlpha() ?? 1f);
            line.Add(string.Format(CultureInfo.InvariantCulture, "image={0} alpha={1:0.##}", raw.texture == null ? "-" : raw.texture.name, alpha));
        }
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) line.Add("on=" + toggle.isOn);
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) line.Add(string.Format(CultureInfo.InvariantCulture, "value={0:0.##}", slider.value));
        if (t is RectTransform r) line.Add(string.Format(CultureInfo.InvariantCulture, "at ({0:0}, {1:0})", r.anchoredPosition.x, r.anchoredPosition.y));
        s.AppendLine(string.Join(" ", line));
        for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), depth + 1, s);
    }
}
