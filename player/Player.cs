// The start: a console host doing Unity's part. It builds the scene named on the command line,
// runs the frame loop in real time (30 frames a second) and takes typed lines that stand for what a
// person does on the device; `screen` and `board` print what the screen shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// One frame's step, 1/30 s or about 33.3 ms. Main and Run both advance the game by this amount
    /// per Engine.Frame call, and Main also uses it to pace frames against the wall clock.
    /// </summary>
    public const float FrameTime = 1f / 30;

    /// <summary>
    /// Each command listed here has a matching case in Do's switch, which also handles `help`
    /// itself, so adding a command means changing both.
    /// </summary>
    public const string Help = @"Lines the player takes:
  call TARGET.method [args]   call a public method, as a button's on-click does; TARGET is a
                              component's type or an object's name (call Jogo.comecarJogo 1)
  press NAME                  press the Button (or tap the object) named NAME (press Casa 2,2)
  tap R,C                     tap the board square at row R, column C
  type NAME text              type text into the InputField at NAME (a name or a path's end)
  toggle NAME [on|off]        switch a Toggle
  slider NAME value           set a Slider
  key Escape                  press a key
  focus off | focus on        the app loses or regains focus
  wait N                      let N seconds pass
  screen                      print the active objects with their texts
  board                       print the board, square by square
  quit                        end";

    /// <summary>
    /// Returns 2 when the scene argument is missing or unknown. Returns 0 when the loop ends,
    /// either through Engine.quit or because input has closed and any pending wait is over.
    /// </summary>
    public static int Main(string[] args)
    {
        // Only names in Scenes.Names are accepted here. "Perfil" is handled by Scenes.Load but is
        // not in that list, so it cannot be chosen from the command line.
        if (args.Length == 0 || !Scenes.Names.Contains(args[0]))
        {
            Console.WriteLine("usage: dotnet run --project player -- SCENE   (" + string.Join(", ", Scenes.Names) + ")");
            return 2;
        }
        // Engine is given Scenes.Load as its scene loader before the first scene is built.
        Engine.onLoadScene = Scenes.Load;
        // Console.ReadLine blocks, so a background thread fills this queue and the frame loop only
        // polls it with TryTake, never stalling for input. IsBackground keeps that thread from
        // holding the process open after Main returns.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            // Marking the end of input lets the loop see IsCompleted and stop once the queue is
            // drained.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Scenes.Load(args[0]);
        Console.WriteLine("Scene " + args[0] + " loaded. 'help' lists the lines.");
        // The game time (Time.time) before which no new line is taken. Starting at 0 lets the
        // first line run at once.
        float waitUntil = 0;
        // clock and frames pace the loop to wall time: frame n should finish at n × 33.3 ms since
        // start.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        long frames = 0;
        while (!Engine.quit)
        {
            // A line is taken only when any wait is over and one is queued. Otherwise the frame
            // still runs, so the scene keeps animating while no input arrives.
            if (Time.time >= waitUntil && lines.TryTake(out var line))
            {
                Console.WriteLine("> " + line);
                // Do returns 0 for every line except `wait N`, so only that command holds off
                // later lines, for N seconds of game time.
                float wait = Do(line);
                waitUntil = Time.time + wait;
            }
            else if (Time.time >= waitUntil && lines.IsCompleted) break;
            Engine.Frame(FrameTime);
            frames++;
            // How many milliseconds the frames are ahead of real time. After 30 frames the target
            // is 1000 ms; if 940 ms have passed, the loop sleeps 60. When the loop is behind, it
            // does not sleep, and frames run back to back until they catch up.
            int ahead = (int)(frames * FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
        return 0;
    }

    /// <summary>Runs frames for the given seconds, at once (tests) or in real time.</summary>
    public static void Run(float seconds, bool realTime = false)
    {
        // t adds FrameTime in floats, so the frame count can differ by one from seconds × 30.
        for (float t = 0; t < seconds && !Engine.quit; t += FrameTime)
        {
            Engine.Frame(FrameTime);
            // Sleeps a fixed 33 ms per frame (33.33 truncated) and ignores the frame's own run
            // time, unlike Main's clock-based pacing.
            if (realTime) Thread.Sleep((int)(FrameTime * 1000));
        }
    }

    /// <summary>Does one typed line; returns the seconds to wait before the next.</summary>
    public static float Do(string line)
    {
        // Splits the line into words, where a "quoted phrase" counts as one word with its quotes
        // removed: `type Campo "two words"` gives [type, Campo, two words].
        var words = Regex.Matches(line.Trim(), "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        if (words.Count == 0) return 0;
        // rest is the raw text after the first space of the trimmed line, with quotes and inner
        // spaces kept. It is used for names that contain spaces, as in `press Casa 2,2`.
        string rest = words.Count > 1 ? line.Trim().Substring(line.Trim().IndexOf(' ') + 1) : "";
        try
        {
            switch (words[0])
            {
                case "call": Call(words[1], words.Skip(2).ToArray()); break;
                case "press": Press(rest); break;
                // `tap 3,4` becomes a press on the object named "Casa 3,4", the same name Board
                // uses to look up each square.
                case "tap": Press("Casa " + rest); break;
                // The text typed is whatever follows the first occurrence of the field name in
                // rest, with leading spaces dropped, so inner spaces survive: `type Email a b`
                // types "a b".
                case "type": Type(words[1], rest.Substring(rest.IndexOf(words[1]) + words[1].Length).TrimStart()); break;
                // The toggle turns on when there is no third word or when that word is anything
                // but "off".
                case "toggle": Find(words[1]).GetComponent<Toggle>().isOn = words.Count < 3 || words[2] != "off"; break;
                case "slider": Find(words[1]).GetComponent<Slider>().value = float.Parse(words[2], CultureInfo.InvariantCulture); break;
                // The key name must match a KeyCode member exactly, such as Escape. Any other name
                // makes Enum.Parse throw, and the catch below prints the error.
                case "key": Input.Press(Enum.Parse<KeyCode>(words[1])); break;
                case "focus": Engine.Focus(words[1] == "on"); break;
                // The only case that returns a non-zero wait. A number that does not parse throws,
                // is caught, and leaves the wait at 0.
                case "wait": return float.Parse(words[1], CultureInfo.InvariantCulture);
                case "screen": Console.Write(Screen()); break;
                case "board": Console.Write(Board()); break;
                case "quit": Engine.quit = true; break;
                case "help": Console.WriteLine(Help); break;
                default: Console.WriteLine("? " + words[0] + " ('help' lists the lines)"); break;
            }
        }
        catch (Exception e)
        {
            // Every failure is printed as "! message" and the loop goes on, including a missing
            // argument that makes words[1] throw. A TargetInvocationException from Call's
            // reflective Invoke is unwrapped so the called method's own message is shown.
            Console.WriteLine("! " + (e is TargetInvocationException t ? t.InnerException : e).Message);
        }
        return 0;
    }

    /// <summary>The active object with this name, or whose path ends with it.</summary>
    public static GameObject Find(string name)
    {
        // The first match in Engine.Objects order wins, and inactive objects are never found.
        // Matching "/" + name at the end of the path lets a caller pick one of several same-named
        // objects by its parent, as with "campoEmail/InputCadastroEmail", without "Email" also
        // matching an object named "InputEmail".
        var found = Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && (o.name == name || Path(o).EndsWith("/" + name)));
        return found ?? throw new ArgumentException("no active object " + name);
    }

    /// <summary>
    /// Builds "root/child/grandchild" by recursing up through the parents.
    /// </summary>
    static string Path(GameObject o) => o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;

    public static void Call(string target, string[] args)
    {
        // Splitting at the last dot keeps the method name free of dots. A target with no dot gives
        // -1 here, Substring then throws, and Do reports the error.
        int dot = target.LastIndexOf('.');
        string who = target.Substring(0, dot), method = target.Substring(dot + 1);
        // Active objects first; a button may call a method of an inactive one, as a dialog's Open.
        var components = Engine.Objects.OrderBy(o => !o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>())
            .Where(c => c.name == who || c.GetType().Name == who);
        foreach (var c in components)
        {
            // Takes the first public method with that name and the same number of parameters.
            // Overloads that share a parameter count are not told apart.
            var m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) continue;
            // Each argument string is converted to its parameter's type under the invariant
            // culture, so "1" becomes an int and "0.5" a float. A type that Convert cannot produce
            // from a string throws.
            var values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            m.Invoke(c, values);
            // Stops at the first matching component that has the method, so only one component is
            // called even when several match.
            return;
        }
        // Reached when no component named or typed `who` has a public method with this name and
        // argument count.
        throw new ArgumentException("no " + who + " with " + method + "(" + args.Length + " arguments)");
    }

    public static void Press(string name)
    {
        var go = Find(name);
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            // A Button that is not interactable is not clicked and its listeners do not run,
            // matching what a tap on the device would do.
            if (button.interactable) button.onClick.Invoke();
            else Console.WriteLine("(" + name + " is not interactable)");
            return;
        }
        // With no Button on the object, each IPointerClickHandler on it gets a new
        // PointerEventData. If there are none, the press does nothing and prints nothing.
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
    }

    /// <summary>
    /// If the object has no InputField, the null component throws, and Do prints that error.
    /// </summary>
    public static void Type(string name, string text) => Find(name).GetComponent<InputField>().text = text;

    /// <summary>The active objects, indented by depth, with what each shows; the board's squares are left to Board().</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        // Starts from active objects that have no parent; Print then walks each one's active
        // subtree.
        foreach (var root in Engine.Objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList())
            Print(root, 0, sb);
        return sb.ToString();
    }

    static void Print(GameObject o, int depth, StringBuilder sb)
    {
        // A square (an object with Casa) is left out together with everything under it, because
        // Board prints the squares.
        if (o.GetComponent<Casa>() != null) return;
        var parts = new List<string> { o.name };
        var text = o.GetComponent<Text>();
        if (text != null) parts.Add("\"" + text.text + "\"");
        var image = o.GetComponent<Image>();
        // The sprite is listed only when its name differs from the object's. Make names every
        // sprite it creates after its object, so generated images stay quiet. An unnamed sprite
        // that has a texture is shown by its size, such as [64x64].
        if (image != null && image.sprite != null && image.sprite.name != o.name)
            parts.Add("[" + (image.sprite.name != "" || image.sprite.texture == null ? image.sprite.name : image.sprite.texture.width + "x" + image.sprite.texture.height) + "]");
        // Fill amount is shown only when below 1, to two decimals: 0.5 prints "fill 0.50".
        if (image != null && image.fillAmount < 1) parts.Add("fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        var input = o.GetComponent<InputField>();
        if (input != null) parts.Add("[" + input.text + "]");
        var toggle = o.GetComponent<Toggle>();
        if (toggle != null) parts.Add(toggle.isOn ? "(on)" : "(off)");
        var slider = o.GetComponent<Slider>();
        if (slider != null) parts.Add("= " + slider.value.ToString(CultureInfo.InvariantCulture));
        var animator = o.GetComponent<Animator>();
        if (animator != null && animator.state != "") parts.Add("(" + animator.state + ")");
        var renderer = o.GetComponent<Renderer>();
        if (renderer?.material.mainTexture != null) parts.Add("[texture " + renderer.material.mainTexture.width + "x" + renderer.material.mainTexture.height + "]");
        // When a mesh effect sits on a Text, the first four vertex colours are printed as #RRGGBB,
        // so gradient effects can be checked.
        if (o.GetComponent<BaseMeshEffect>() != null && text != null)
            parts.Add("vertex colours " + string.Join(" ", text.vertices.Take(4).Select(v => "#" + Hex(v.color.r) + Hex(v.color.g) + Hex(v.color.b))));
        var t = o.transform;
        // Position, rotation and scale are printed only where they differ from their defaults of
        // zero, zero and one.
        if (t.localPosition.x != 0 || t.localPosition.y != 0 || t.localPosition.z != 0) parts.Add("pos " + t.localPosition);
        if (t.eulerAngles.x != 0 || t.eulerAngles.y != 0 || t.eulerAngles.z != 0) parts.Add("rot " + t.eulerAngles);
        if (t.localScale.x != 1 || t.localScale.y != 1 || t.localScale.z != 1) parts.Add("scale " + t.localScale);
        var button = o.GetComponent<Selectable>();
        if (button != null && !button.interactable) parts.Add("(disabled)");
        sb.Append(new string(' ', depth * 2)).AppendLine(string.Join(" ", parts));
        foreach (Transform child in o.transform)
            if (child.gameObject.activeSelf) Print(child.gameObject, depth + 1, sb);
    }

    /// <summary>
    /// Maps 0–1 onto 00–FF: 0.5 → Math.Round(127.5) = 128 → "80".
    /// </summary>
    static string Hex(float f) => ((int)Math.Round(f * 255)).ToString("X2");

    /// <summary>
    /// The 8x8 board, row by row: x and o for player 1's and player 2's men, X and O for kings, .
    /// for an empty dark square, blank for a light one; * marks the selected piece and ! one that
    /// may move.
    /// </summary>
    public static string Board()
    {
        var sb = new StringBuilder("    0 1 2 3 4 5 6 7\n");
        for (int r = 0; r < 8; r++)
        {
            sb.Append(r).Append("  ");
            for (int c = 0; c < 8; c++)
            {
                // Each square is found by its name "Casa r,c". A square that is missing or has no
                // Casa component prints as "? ".
                var casa = GameObject.Find("Casa " + r + "," + c)?.GetComponent<Casa>();
                sb.Append(casa == null ? "? " : Square(casa));
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    static string Square(Casa casa)
    {
        string piece;
        // A king is recognised by its piece Image's colour equalling corRei. An empty square
        // prints blank when its own colour equals corCasaBranca and "." for any other colour.
        if (casa.p1.activeSelf) piece = casa.p1.GetComponent<Image>().color == casa.corRei ? "X" : "x";
        else if (casa.p2.activeSelf) piece = casa.p2.GetComponent<Image>().color == casa.corRei ? "O" : "o";
        else piece = casa.GetComponent<Image>().color == casa.corCasaBranca ? " " : ".";
        // "*" for the selected piece takes precedence over "!", which marks a square whose
        // Animator state is PedraPossivelMovimentar.
        string mark = casa.selecionada.activeSelf ? "*" : casa.GetComponent<Animator>().state == "PedraPossivelMovimentar" ? "!" : " ";
        return piece + mark;
    }
}
