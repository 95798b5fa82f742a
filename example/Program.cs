// The start: loads and boots the scene, then turns each typed line into the event Unity would
// deliver and runs the player loop at 60 frames a second (one frame after each line).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    const float Frame = 1f / 60f;

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Scene.Load(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Execute(line); }
            catch (Exception e) { Console.WriteLine("Exception: " + ((e as TargetInvocationException)?.InnerException ?? e)); }
        }
    }

    /// <summary>Delivers one typed event, then runs one frame (or N frames for "frames N").</summary>
    public static void Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words[0])
        {
            case "frames": frames = int.Parse(words[1]); break;
            case "quit": Application.Quit(); return;
            case "key": Input.Hold(Enum.Parse<KeyCode>(words[1])); break;
            case "show": Show(Object(words[1]).transform, 0); return;
            case "press":
                foreach (var h in Object(words[1]).GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
                break;
            case "drag":
                var from = new Vector2(Number(words[2]), Number(words[3]));
                var to = new Vector2(Number(words[4]), Number(words[5]));
                var drag = new PointerEventData { pressPosition = from, position = from };
                foreach (var h in Object(words[1]).GetComponents<IBeginDragHandler>()) h.OnBeginDrag(drag);
                drag = new PointerEventData { pressPosition = from, position = to, delta = to - from };
                foreach (var h in Object(words[1]).GetComponents<IDragHandler>()) h.OnDrag(drag);
                break;
            case "move":
                var axis = new AxisEventData { moveVector = new Vector2(Number(words[2]), Number(words[3])) };
                foreach (var h in Object(words[1]).GetComponents<IMoveHandler>()) h.OnMove(axis);
                break;
            case "enter":
                var fsm = Object(words[1]).GetComponent<PlayMakerFSM>().Fsm;
                var type = typeof(DataManager).Assembly.GetTypes().Concat(typeof(Fsm).Assembly.GetTypes()).First(t => t.Name == words[2]);
                var action = FsmStateAction.Create(type);
                foreach (var pair in words.Skip(3).Select(w => w.Split('=', 2)))
                {
                    var field = type.GetField(pair[0]);
                    field.SetValue(action, Convert(pair[1], field.FieldType, fsm));
                }
                fsm.EnterState(action);
                break;
            default: Call(words[0], words[1], words.Skip(2).ToArray()); break;
        }
        for (int i = 0; i < frames; i++) Engine.RunFrame(Frame);
    }

    static T[] GetComponents<T>(this GameObject go) => go.GetComponentsInChildren<T>(true).Where(c => ((Component)(object)c).gameObject == go).ToArray();

    /// <summary>Calls a method (any access) or sets / prints a field or property of the object's parts,
    /// or a static member of the type of that name.</summary>
    static void Call(string name, string member, string[] args)
    {
        var go = Scene.Find(name);
        var type = typeof(DataManager).Assembly.GetType(name);
        var targets = go != null ? go.GetComponents<Component>().Cast<object>().Append(go).Select(t => (t.GetType(), t)).ToArray()
            : type != null ? new[] { (type, (object)null) } : throw new ArgumentException("no object named " + name);
        var flags = go != null ? Any : BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (var (t, target) in targets)
        {
            var method = t.GetMethods(flags).FirstOrDefault(m => m.Name == member && args.Length <= m.GetParameters().Length
                && args.Length >= m.GetParameters().Count(p => !p.HasDefaultValue));
            if (method == null) continue;
            var parameters = method.GetParameters();
            var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType, null) : p.DefaultValue).ToArray();
            var result = method.Invoke(target, values);
            if (method.ReturnType != typeof(void)) Console.WriteLine(member + " = " + Format(result));
            return;
        }
        foreach (var (t, target) in targets)
        {
            var field = t.GetField(member, flags);
            var property = t.GetProperty(member, flags);
            var valueType = field?.FieldType ?? property?.PropertyType;
            if (valueType == null) continue;
            if (args.Length == 0) Console.WriteLine(member + " = " + Format(field != null ? field.GetValue(target) : property.GetValue(target)));
            else if (field != null) field.SetValue(target, Convert(args[0], valueType, null));
            else property.SetValue(target, Convert(args[0], valueType, null));
            return;
        }
        throw new MissingMemberException(name, member);
    }

    static string Format(object value) =>
        value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";

    static object Convert(string text, Type type, Fsm fsm)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector2)) { var v = text.Split(','); return new Vector2(Number(v[0]), Number(v[1])); }
        if (type == typeof(GameObject)) return Object(text);
        if (typeof(Component).IsAssignableFrom(type)) return Object(text).GetComponent(type);
        if (type.IsArray) return ToArray(text.Split(',').Select(t => Convert(t, type.GetElementType(), fsm)).ToArray(), type.GetElementType());
        if (type == typeof(FsmOwnerDefault))
            return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = Object(text) };
        if (typeof(NamedVariable).IsAssignableFrom(type))
        {
            if (text.StartsWith("$")) return typeof(Fsm).GetMethod("GetFsm" + type.Name.Substring(3)).Invoke(fsm, new object[] { text.Substring(1) });
            var variable = Activator.CreateInstance(type);
            var value = type.GetProperty("Value");
            value.SetValue(variable, Convert(text, value.PropertyType, fsm));
            return variable;
        }
        var implicitFrom = type.GetMethods().FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsPrimitive);
        if (implicitFrom != null) return implicitFrom.Invoke(null, new[] { Convert(text, implicitFrom.GetParameters()[0].ParameterType, fsm) });
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static Array ToArray(object[] items, Type elementType)
    {
        var array = Array.CreateInstance(elementType, items.Length);
        Array.Copy(items, array, items.Length);
        return array;
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static GameObject Object(string name) => Scene.Find(name) ?? throw new ArgumentException("no object named " + name);

    /// <summary>The screen in words: each object under this one with its texts, images and states.</summary>
    static void Show(Transform t, int depth)
    {
        var go = t.gameObject;
        var parts = new StringBuilder(new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " (inactive)"));
        if (t.localPosition.x != 0f || t.localPosition.y != 0f) parts.Append(" at " + t.position);
        var rect = (RectTransform)t;
        if (rect.pivot.x != 0.5f || rect.pivot.y != 0.5f) parts.Append(" pivot " + rect.pivot + " anchored " + rect.anchoredPosition);
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case Text text: parts.Append(" text \"" + text.text + "\"" + (text.color.r == 1f && text.color.g == 1f && text.color.b == 1f ? "" : " " + text.color)); break;
                case TextMesh mesh: parts.Append(" text \"" + mesh.text + "\""); break;
                case Image image: parts.Append(" sprite " + (image.sprite?.name ?? "none") + (image.fillAmount < 1f ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + (image.enabled ? "" : " (hidden)")); break;
                case RawImage raw: parts.Append(" texture " + (raw.texture?.name ?? "none") + " size " + raw.rectTransform.sizeDelta); break;
                case SpriteRenderer sprite: parts.Append(" sprite " + (sprite.sprite?.name ?? "none")); break;
                case Toggle toggle: parts.Append(toggle.isOn ? " on" : " off"); break;
                case Slider slider: parts.Append(" value " + slider.value.ToString("0.##", CultureInfo.InvariantCulture)); break;
                case AudioSource audio: parts.Append(audio.isPlaying ? " playing" : ""); break;
            }
            if (c is Selectable selectable) parts.Append(selectable.interactable ? " interactable" : " not interactable");
        }
        Console.WriteLine(parts);
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1);
    }
}
