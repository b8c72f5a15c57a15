// The host's part of the engine: builds the scenes, starts the game in "Managers", runs frames and reads
// commands, one a line, from standard input until its end.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Returns 0 on both ways out of the loop, whether input ran out or the game quit. An exception
    /// from one command is printed as "host: message" and the next line is still read.
    /// </summary>
    public static int Main()
    {
        // With the invariant culture, parsing "0.5" for an axis or an argument and printing floats
        // both use a dot on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadSceneAsync("Managers");
        // Two frames run before the first command so the asynchronous load of Managers has frames
        // to proceed in before commands look up its objects.
        Frames(2);
        string line;
        // isQuitting is tested before ReadLine, so once the game quits no further line is
        // consumed.
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // Words are split on single spaces with empty entries dropped, so repeated spaces are
            // harmless. A missing word, a bad number or an unknown object all surface as the
            // exception message below.
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine($"host: {e.Message}"); }
        }
        if (Application.isQuitting) Console.WriteLine("host: the game quit");
        Runtime.Shutdown();
        return 0;
    }

    /// <summary>
    /// Stops early if the game quits partway. An n of zero or less runs no frame.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n && !Application.isQuitting; i++) Runtime.Frame();
    }

    /// <summary>
    /// a always has a first entry, because lines that are empty after trimming never get here.
    /// </summary>
    static void Run(string[] a)
    {
        switch (a[0])
        {
            case "frames": Frames(int.Parse(a[1])); break;
            // The axis name may contain spaces: every word between the command and the last one is
            // joined. "axis Mouse X 0.5" sets "Mouse X" to 0.5.
            case "axis": Input.SetAxis(string.Join(" ", a[1..^1]), float.Parse(a[^1])); break;
            case "key": Input.PressKey(Enum.Parse<KeyCode>(a[1], true)); break;
            case "pointer": Pointer(Path(a[1]), a[2]); break;
            // The up event is sent only if the game is still running and the object is still shown
            // after the down handlers ran. A down handler that hides its own panel gets no up.
            case "click": Pointer(Path(a[1]), "down"); if (!Application.isQuitting && Path(a[1]).activeInHierarchy) Pointer(Path(a[1]), "up"); break;
            case "send": Send(Path(a[1]), a[2], a.Skip(3).ToArray()); break;
            case "show": Show(); break;
            case "inspect": Inspect(Path(a[1])); break;
            default: Console.WriteLine($"host: unknown command {a[0]}"); break;
        }
    }

    /// <summary>A root object by name in any loaded scene, then children by a/b/c.</summary>
    static GameObject Path(string path)
    {
        // Splits into at most two parts. "UIManager/Canvas/MainMenu" gives root "UIManager" and
        // the child path "Canvas/MainMenu" for Transform.Find.
        string[] parts = path.Split('/', 2);
        // Roots of every loaded scene in index order, then the persistent roots; the first root
        // with a matching name wins.
        var roots = Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
            .Concat(Runtime.PersistentRoots());
        var root = roots.FirstOrDefault(r => r.name == parts[0]) ?? throw new ArgumentException($"no object {parts[0]}");
        return (parts.Length == 1 ? root.transform : root.transform.Find(parts[1]) ?? throw new ArgumentException($"no object {path}")).gameObject;
    }

    static void Pointer(GameObject target, string what)
    {
        // The event system reaches only what is shown.
        if (!target.activeInHierarchy) { Console.WriteLine($"host: {target.name} is not shown"); return; }
        // One event object is shared by every handler on the target. A "what" other than the four
        // names below calls nothing and prints nothing.
        var data = new PointerEventData();
        foreach (var c in target.GetComponents<Component>().ToList())
            switch (what)
            {
                case "enter": (c as IPointerEnterHandler)?.OnPointerEnter(data); break;
                case "exit": (c as IPointerExitHandler)?.OnPointerExit(data); break;
                case "down": (c as IPointerDownHandler)?.OnPointerDown(data); break;
                case "up": (c as IPointerUpHandler)?.OnPointerUp(data); break;
            }
    }

    /// <summary>What an animation event or an inspector-wired event does: calls a method of a component by name.</summary>
    static void Send(GameObject target, string method, string[] args)
    {
        // The first MonoBehaviour with a method of that name and argument count handles the call,
        // and the later components are not tried.
        foreach (var c in target.GetComponents<MonoBehaviour>())
        {
            var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) continue;
            var ps = m.GetParameters();
            // ref and out parameters are converted to their element type, so their text still
            // gives a starting value.
            object[] values = ps.Select((p, i) => Arg(c, p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType, args[i])).ToArray();
            // The gizmo count is taken before the call, so only gizmos drawn during this call are
            // printed afterwards.
            int drawn = Gizmos.drawn.Count;
            object result;
            // Static methods are invoked without a target. An exception inside the method is
            // logged through the Debug log and ends the command, so it never reaches Main's
            // handler.
            try { result = m.Invoke(m.IsStatic ? null : c, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            // A returned IEnumerator is started as a coroutine on the same component, so it runs
            // over later frames instead of being printed.
            if (result is IEnumerator routine) c.StartCoroutine(routine);
            else if (m.ReturnType != typeof(void)) Console.WriteLine($"returned {Format(result)}");
            // Invoke writes ref and out results back into values, so they are read from there
            // after the call.
            for (int i = 0; i < ps.Length; i++) if (ps[i].ParameterType.IsByRef) Console.WriteLine($"{ps[i].Name} = {Format(values[i])}");
            foreach (var g in Gizmos.drawn.Skip(drawn)) Console.WriteLine("gizmo " + g);
            return;
        }
        Console.WriteLine($"host: no {method} with {args.Length} arguments on {target.name}");
    }

    /// <summary>An argument typed as text: a number, an enum name, a field of the component (for arrays), or a new material of that shader.</summary>
    static object Arg(Component c, Type t, string text)
    {
        // The checks run in order. For a non-primitive type that is none of enum, Material, array
        // or string, such as Vector3, a default instance is made and the text is ignored.
        if (t.IsEnum) return Enum.Parse(t, text);
        if (t == typeof(Material)) return new Material(Shader.Find(text));
        // For an array parameter the text names a field on the same component, and that field's
        // current value is passed.
        if (t.IsArray) return c.GetType().GetField(text).GetValue(c);
        if (t == typeof(string)) return text;
        if (!t.IsPrimitive) return Activator.CreateInstance(t);
        return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
    }

    static void Show()
    {
        Console.WriteLine("scenes: " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));
        Console.WriteLine($"state: {GameManager.Instance.GameState}, timeScale: {Time.timeScale}, cursor: {Cursor.lockState} {(Cursor.visible ? "visible" : "hidden")}");
        // Only panels directly under the canvas are listed, and only those active themselves.
        var canvas = Path("UIManager/Canvas").transform;
        foreach (Transform panel in canvas)
        {
            if (!panel.gameObject.activeSelf) continue;
            Console.WriteLine("open: " + panel.name);
            foreach (var text in panel.GetComponentsInChildren<Text>())
                Console.WriteLine($"  {(text.transform.parent == panel ? "" : text.transform.parent.name + "/")}{text.name} at {text.transform.position}: \"{text.text}\" alpha {text.color.a:F3}");
            // GetComponentsInChildren skips inactive objects by default, so a Highlight or
            // Checkmark appears here only while it is switched on.
            foreach (Transform t in panel.GetComponentsInChildren<Transform>().Where(t => t.name == "Highlight" || t.name == "Checkmark"))
                Console.WriteLine($"  {t.parent.name}/{t.name}");
        }
    }

    static void Inspect(GameObject go)
    {
        Console.WriteLine($"{go.name}: tag {go.tag}, layer {go.layer}, active {go.activeSelf}, in hierarchy {go.activeInHierarchy}");
        foreach (var c in go.GetComponents<Component>())
        {
            Console.Write("  " + c.GetType().Name + ":");
            if (c is Transform t)
                Console.Write($" position={t.position} euler={t.eulerAngles} localEuler={t.localEulerAngles} scale={t.localScale} children={t.childCount}");
            if (c is Behaviour b) Console.Write($" enabled={b.enabled}");
            if (c is Collider col) Console.Write($" enabled={col.enabled} bounds={col.bounds}");
            if (c is Renderer r) Console.Write($" enabled={r.enabled} visible={r.isVisible}");
            // Walks from the component's own type up to MonoBehaviour, Behaviour or Component,
            // printing the fields each level declares. Transforms and generic levels print no
            // fields, and auto-property backing fields, whose names contain '<', and constants are
            // skipped.
            for (var type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && !(c is Transform); type = type.BaseType)
                if (!type.IsGenericType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.Name.Contains('<') && !f.IsLiteral)
                        Console.Write($" {f.Name}={Format(f.GetValue(f.IsStatic ? null : c))}");
            Console.WriteLine();
        }
    }

    /// <summary>
    /// Arm order matters. A destroyed Unity object compares false and prints "null". Strings and
    /// dictionaries are matched before the general IEnumerable arm. A float 1.23456 prints "1.235"
    /// and 2f prints "2". In the game-type arm, a field holding another plain game class prints
    /// only its type name, so nested or cyclic objects are not expanded.
    /// </summary>
    static string Format(object v) => v switch
    {
        null => "null",
        UnityEngine.Object o when !o => "null",
        GameObject g => g.name,
        Component c => $"{c.name}({c.GetType().Name})",
        string s => $"\"{s}\"",
        IDictionary d => "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => $"{Format(k)}: {Format(d[k])}")) + "}",
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
        float f => f.ToString("0.###"),
        // The game's own plain objects (an inventory, a state machine) show their public fields.
        _ when v.GetType().Assembly == typeof(GameManager).Assembly && !v.GetType().IsEnum && v.GetType().GetFields().Length > 0 =>
            v.GetType().Name + "{" + string.Join(" ", v.GetType().GetFields().Select(f => $"{f.Name}={(f.GetValue(v) is object o && !(o is UnityEngine.Object) && o.GetType().IsClass && o.GetType().Assembly == v.GetType().Assembly ? o.GetType().Name : Format(f.GetValue(v)))}")) + "}",
        _ => v.ToString(),
    };
}
