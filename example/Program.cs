// The host's part (Unity is not here): starts the game on the root object "VirusGame", steps frames
// of 0.02 s, reads one command a line from standard input and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VirusGame;

// Builds the game under one root object, steps one frame so its scripts start, then treats each
// line of standard input as a command on that object tree. Each line is split into words, with
// double-quoted phrases kept whole, and handed to Run; any exception is printed and reading goes
// on. One frame is stepped after every line, whether or not its command worked. Widgets are
// reached by slash paths under the root, and drags are delivered as pointer events to the active
// panel's EventTrigger.
var dataDir = args.Length > 0 ? args[0]
    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VirusGame");
Directory.CreateDirectory(dataDir);
// Set before the script is added, because AddComponent on an active object runs Awake and OnEnable
// at once, so any PlayerPrefs they touch already use this folder.
Application.persistentDataPath = Path.GetFullPath(dataDir);
var root = new GameObject("VirusGame");
root.AddComponent<VirusStartGame>();
// Start only runs inside Step, so this first frame starts the script before any command is read.
StandIn.Step();

string line;
while ((line = Console.ReadLine()) != null)
{
    // Example: type Menu/Name "Big Red" gives type, Menu/Name and Big Red; the quotes are dropped,
    // and "" gives an empty word.
    var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
    if (words.Length == 0) continue;
    try
    {
        Run(words);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
    StandIn.Step();
}

void Run(string[] w)
{
    switch (w[0])
    {
        case "tick":
            for (int i = 0; i < int.Parse(w[1]); i++) StandIn.Step();
            break;
        case "click":
            var button = Widget<Button>(w[1]);
            if (!button.interactable) throw new Exception(w[1] + " is not interactable");
            button.onClick.Invoke();
            break;
        case "toggle":
            Widget<Toggle>(w[1]).isOn = true;
            break;
        case "slide":
            Widget<Slider>(w[1]).value = float.Parse(w[2], CultureInfo.InvariantCulture);
            break;
        case "type":
            // Words after the path are rejoined with single spaces, so repeated spaces survive
            // only inside quotes.
            Widget<InputField>(w[1]).text = string.Join(" ", w.Skip(2));
            break;
        case "drag":
            Drag(w.Skip(1).Select(int.Parse).ToArray());
            break;
        case "mouse":
            // The press lasts one frame: the Step after this command sees GetMouseButtonDown(0) as
            // true, then clears it.
            StandIn.SetMouse(new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0), true);
            break;
        case "add":
            Add(w);
            break;
        case "show":
            if (w.Length > 1) Show(Find(w[1]), 0);
            else foreach (var r in StandIn.Roots.ToArray()) Show(r, 0);
            break;
        default:
            Console.WriteLine("commands: tick N | click PATH | toggle PATH | slide PATH V | type PATH TEXT | drag A B … | mouse X Y | add PATH TYPE [field=value …] | show [PATH]");
            break;
    }
}

// The object at PATH below the root (a copy is named "name(Clone)"; "name[N]" is the N-th of that name); nothing is made.
GameObject Find(string path)
{
    Transform t = root.transform;
    foreach (var part in path.Split('/'))
    {
        // Example: Cell[2] looks for the second child named Cell; Cell[0] never brings the count
        // to zero, so it matches nothing and throws.
        var m = Regex.Match(part, @"^(.*)\[(\d+)\]$");
        var name = m.Success ? m.Groups[1].Value : part;
        int n = m.Success ? int.Parse(m.Groups[2].Value) : 1;
        Transform next = null;
        for (int i = 0; i < t.childCount && next == null; i++)
        {
            if (t.GetChild(i).name == name && --n == 0) next = t.GetChild(i);
        }
        t = next ?? throw new Exception("no object " + path);
    }
    return t.gameObject;
}

T Widget<T>(string path) where T : Component
{
    var go = Find(path);
    if (!go.activeInHierarchy) throw new Exception(path + " is hidden");
    // GetComponents is used because GetComponent adds a blank engine component when one is missing
    // instead of giving null.
    return go.GetComponents<T>().FirstOrDefault() ?? throw new Exception(path + " has no " + typeof(T).Name);
}

// Press on base A, move in small steps over each listed base, release on the last; a frame runs each step.
void Drag(int[] indexes)
{
    var bases = root.transform.GetComponentsInChildren<VirusBase>(false);
    var points = indexes.Select(i => (Vector2)(bases.FirstOrDefault(b => b.Index == i) ?? throw new Exception("no base " + i)).transform.position).ToList();
    // Single throws unless exactly one active VirusPanel exists; if that panel lacks an
    // EventTrigger, GetComponent adds an empty one and the drag reaches no handler.
    var trigger = root.transform.GetComponentsInChildren<VirusPanel>(false).Single().GetComponent<EventTrigger>();
    StandIn.SetMouse(points[0], false);
    trigger.OnPointerDown(new PointerEventData { position = points[0] });
    StandIn.Step();
    for (int p = 1; p < points.Count; p++)
    {
        var from = points[p - 1];
        var to = points[p];
        // One step per 25 units, truncated, with at least one: a 60-unit hop takes 2 steps of 30,
        // and a 10-unit hop takes 1.
        int steps = Math.Max(1, (int)(Vector3.Distance(from, to) / 25));
        for (int s = 1; s <= steps; s++)
        {
            var at = new Vector2(from.x + (to.x - from.x) * s / steps, from.y + (to.y - from.y) * s / steps);
            StandIn.SetMouse(at, false);
            trigger.OnDrag(new PointerEventData { position = at });
            StandIn.Step();
        }
    }
    trigger.OnPointerUp(new PointerEventData { position = points[^1] });
}

// add PATH TYPE [field=value …]: the game's script, public fields set as the scene's inspector would.
void Add(string[] w)
{
    var type = typeof(VirusStartGame).Assembly.GetTypes().FirstOrDefault(t => t.Name == w[2] && typeof(MonoBehaviour).IsAssignableFrom(t))
        ?? throw new Exception("no script " + w[2]);
    // Transform.Find creates any missing objects on the path, unlike Find above, so this can put a
    // script on a new object.
    var script = root.transform.Find(w[1]).gameObject.AddComponent(type);
    // Awake and OnEnable already ran inside AddComponent, before these fields are set; Start waits
    // for the next Step and sees them.
    foreach (var pair in w.Skip(3).Select(a => a.Split('=', 2)))
    {
        var field = type.GetField(pair[0]) ?? throw new Exception("no field " + pair[0]);
        // Split keeps any later '=' in the value; Convert.ChangeType handles primitives and
        // strings, and other field types throw.
        field.SetValue(script, field.FieldType == typeof(GameObject) ? root.transform.Find(pair[1]).gameObject
            : Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
    }
}

void Show(GameObject go, int depth)
{
    var l = go.transform.localPosition;
    var p = go.transform.position;
    var at = l.x != 0 || l.y != 0 ? $" @({p.x:0.##}, {p.y:0.##})" : "";
    var r = go.transform.localRotation.eulerAngles;
    var size = go.transform.sizeDelta;
    at += (r.z != 0 ? $" rot={r.z:0.##}" : "") + (size.x != 0 || size.y != 0 ? $" size={size.x:0.##}x{size.y:0.##}" : "");
    if (!go.activeSelf)
    {
        Console.WriteLine($"{new string(' ', depth * 2)}{go.name}{at} (hidden)");
        return;
    }
    var parts = new List<string>();
    foreach (var c in go.GetComponents<Component>())
    {
        switch (c)
        {
            case Text t when t.text != "": parts.Add($"\"{t.text}\""); break;
            case Button b: parts.Add(b.interactable ? "[button]" : "[button disabled]"); break;
            case Slider s: parts.Add($"slider={s.value:0.##}"); break;
            case Toggle t: parts.Add(t.isOn ? "[on]" : "[off]"); break;
            case InputField i: parts.Add($"input=\"{i.text}\""); break;
            case Image i when i.fillAmount < 1: parts.Add($"fill={i.fillAmount:0.##}"); break;
            case MonoBehaviour m: parts.Add($"<{m.GetType().Name}>"); break;
        }
    }
    Console.WriteLine($"{new string(' ', depth * 2)}{go.name}{at} {string.Join(" ", parts)}".TrimEnd());
    for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1);
}
