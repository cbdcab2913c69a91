// Stands in for the Unity player, and does its part only: it builds the scene (a GameObject with a
// UIDocument and the UIManager, whose StyleSheet is a placeholder), calls Start, then Update once
// per input line, and OnDestroy at the end. The user's mouse and keyboard come as lines:
//   tree               prints the element tree: type, label or text, value; [hidden], [disabled]
//   click PATH         clicks the button whose text is PATH
//   set PATH = VALUE   sets the field whose label is PATH, as typing into it does
//   (empty line)       lets a frame pass
//   quit
// A PATH is a label, or labels joined by '/' from the outside in where labels repeat, such as
// Resolution/X. Where several elements still match, PATH#N takes the Nth, counting from 1.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UIElements;

public class Player
{
    readonly GameObject _scene = new("UIDocument");
    public VisualElement Root { get; }

    public Player()
    {
        Root = _scene.AddComponent<UIDocument>().rootVisualElement;
        _scene.AddComponent<UIManager>().StyleSheet = new StyleSheet();
        _scene.SendMessage("Start");
    }

    /// <summary>Handles one input line, then runs one frame; returns what to print, if anything.</summary>
    public string Do(string line)
    {
        string output = Handle(line.Trim());
        _scene.SendMessage("Update");
        return output;
    }

    public void Quit() => UnityEngine.Object.Destroy(_scene);

    string Handle(string line)
    {
        if (line == "") return null;
        if (line == "tree") return Tree(Root, 0, new StringBuilder()).ToString();
        if (line.StartsWith("click "))
        {
            ((Button)Find(line[6..], e => e is Button)).Click();
            return null;
        }
        int equals = line.IndexOf(" = ", StringComparison.Ordinal);
        if (line.StartsWith("set ") && equals > 0)
        {
            Set(Find(line[4..equals], e => ValueType(e) != null), line[(equals + 3)..]);
            return null;
        }
        throw new ArgumentException($"Unknown command '{line}'");
    }

    static string LabelOf(VisualElement e) => e switch
    {
        Button button => button.text,
        Toggle toggle => toggle.text ?? toggle.label,
        Foldout foldout => foldout.text,
        Label label => label.text,
        _ => e.GetType().GetProperty("label")?.GetValue(e) as string ?? (e.Children().FirstOrDefault() as Label)?.text
    };

    static Type ValueType(VisualElement e) => e.GetType().GetInterfaces()
        .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(INotifyValueChanged<>))
        ?.GetGenericArguments()[0];

    static object ValueOf(VisualElement e) =>
        typeof(INotifyValueChanged<>).MakeGenericType(ValueType(e)).GetProperty("value").GetValue(e);

    static StringBuilder Tree(VisualElement e, int depth, StringBuilder text)
    {
        text.Append(' ', depth * 2).Append(e.GetType().Name);
        if (e.name != null) text.Append(" #").Append(e.name);
        if (LabelOf(e) is string label) text.Append(" \"").Append(label).Append('"');
        // A value with no text of its own, such as a struct, is left out.
        if (ValueType(e) != null && ValueOf(e)?.ToString() is string value && value != ValueType(e).ToString())
            text.Append(" = ").Append(value);
        if (e.style.display == DisplayStyle.None) text.Append(" [hidden]");
        if (!e.enabledSelf) text.Append(" [disabled]");
        if (e.ClassListContains("active")) text.Append(" [active]");
        text.AppendLine();
        foreach (VisualElement child in e.Children()) Tree(child, depth + 1, text);
        return text;
    }

    /// <summary>
    /// The element, in tree order, whose own label is PATH's last part and whose labelled
    /// ancestors hold the earlier parts, in order.
    /// </summary>
    VisualElement Find(string path, Func<VisualElement, bool> fits)
    {
        int index = 1;
        int hash = path.LastIndexOf('#');
        if (hash > 0 && int.TryParse(path[(hash + 1)..], out int n))
        {
            index = n;
            path = path[..hash];
        }
        string[] parts = path.Trim().Split('/');
        VisualElement found = Descendants(Root)
            .Where(e => fits(e) && LabelOf(e) == parts[^1] && AncestorsMatch(e.parent, parts, parts.Length - 2))
            .Skip(index - 1).FirstOrDefault();
        return found ?? throw new ArgumentException($"Nothing to use at '{path}'" + (index > 1 ? $" #{index}" : ""));
    }

    static bool AncestorsMatch(VisualElement e, string[] parts, int part)
    {
        if (part < 0) return true;
        if (e == null) return false;
        return AncestorsMatch(e.parent, parts, LabelOf(e) == parts[part] ? part - 1 : part);
    }

    static System.Collections.Generic.IEnumerable<VisualElement> Descendants(VisualElement e) =>
        e.Children().SelectMany(child => Descendants(child).Prepend(child));

    static void Set(VisualElement field, string text)
    {
        if (!field.enabledInHierarchy) throw new InvalidOperationException($"'{LabelOf(field)}' is disabled");
        Type type = ValueType(field);
        object value = type == typeof(string) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        typeof(INotifyValueChanged<>).MakeGenericType(type).GetProperty("value").SetMethod
            .Invoke(field, System.Reflection.BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
    }

    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Player player = new();
        Console.WriteLine("Started. Commands: tree, click PATH, set PATH = VALUE, an empty line for a frame, quit.");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            // As in Unity, an exception in a handler is logged and the program goes on.
            try
            {
                Console.Write(player.Do(line));
            }
            catch (Exception e) when (e is not OutOfMemoryException)
            {
                Console.WriteLine($"{e.GetType().Name}: {e.Message}");
            }
        }
        player.Quit();
    }
}
