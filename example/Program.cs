// The start: builds the scene, runs frames and reads a player's commands from standard input, one a
// line, doing the engine's part (input, UI events, the screen shown as text).
using Mirror;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Build();
        Engine.Frame();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            Commands.Run(line);
        }
    }
}

public static class Commands
{
    static List<GameObject> hovered = new List<GameObject>();

    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string Arg(int i) => words.Length > i ? words[i] : "";
        try
        {
            switch (words[0])
            {
                case "click" when Arg(1) == "HideCursor":
                    GUI.Click("Hide Cursor");
                    break;
                case "click":
                    (Find(Arg(1)).GetComponent<Button>() ?? throw new ArgumentException(Arg(1) + " is not a button")).onClick.Invoke();
                    break;
                case "type" when Arg(1) == "chat":
                    TMP_InputField chat = Find("chat").GetComponent<TMP_InputField>();
                    chat.text = Arg(2);
                    if (!chat.isFocused) chat.ActivateInputField();
                    break;
                case "type":
                    Find(Arg(1)).GetComponent<InputField>().text = Arg(2);
                    break;
                case "unfocus":
                    Find("chat").GetComponent<TMP_InputField>().DeactivateInputField();
                    break;
                case "key":
                case "hold":
                    KeyCode key = Enum.Parse<KeyCode>(Arg(1));
                    Input.SetKey(key, true);
                    Frames(words[0] == "hold" ? int.Parse(words[2]) : 1);
                    Input.SetKey(key, false);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(Arg(1)), float.Parse(Arg(2)));
                    break;
                case "button":
                    Input.SetKey(KeyCode.Mouse0 + int.Parse(Arg(1)), Arg(2) == "down");
                    break;
                case "scroll":
                    Input.mouseScrollDelta = new Vector2(0, float.Parse(Arg(1)));
                    break;
                case "pointer":
                    Pointer(Arg(1), Resolve(Arg(2)) ?? throw new ArgumentException("nothing shown at " + Arg(2)));
                    break;
                case "wait":
                    Frames((int)Math.Round(float.Parse(Arg(1)) * 60));
                    return;
                case "show":
                    Show();
                    return;
                default:
                    throw new ArgumentException("unknown command");
            }
            Frames(1);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException)
        {
            Console.WriteLine($"cannot do '{line}': {e.Message}");
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    static GameObject Find(string name) =>
        Scene.roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).FirstOrDefault(t => t.name == name)?.gameObject
        ?? throw new ArgumentException("no " + name + " in the scene");

    /// <summary>Sends a pointer event as Unity's event system does: enter and exit to every object
    /// that the pointer comes onto or leaves, down and up to the nearest one that handles them.</summary>
    static void Pointer(string kind, GameObject target)
    {
        PointerEventData data = new PointerEventData();
        hovered.RemoveAll(go => !go);
        List<GameObject> under = kind == "exit" ? Chain(target.transform.parent) : Chain(target.transform);
        switch (kind)
        {
            case "enter":
            case "exit":
                hovered.Except(under).ToList().ForEach(go => go.GetComponent<IPointerExitHandler>()?.OnPointerExit(data));
                under.Except(hovered).Reverse().ToList().ForEach(go => go.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(data));
                hovered = under;
                break;
            case "down":
                under.Select(go => go.GetComponent<IPointerDownHandler>()).FirstOrDefault(h => h != null)?.OnPointerDown(data);
                break;
            case "up":
                under.Select(go => go.GetComponent<IPointerUpHandler>()).FirstOrDefault(h => h != null)?.OnPointerUp(data);
                break;
            default:
                throw new ArgumentException("pointer enter, exit, down or up");
        }
    }

    static List<GameObject> Chain(Transform t) => t == null ? new List<GameObject>() : Chain(t.parent).Prepend(t.gameObject).ToList();

    /// <summary>A path names each object from the root; clones lose "(Clone)" and siblings of one
    /// name are told apart by their number among them: Slots/Slot3.</summary>
    static string PathName(Transform t)
    {
        string name = t.name.Replace("(Clone)", "");
        List<Transform> same = (t.parent == null ? Scene.roots : t.parent.Cast<Transform>()).Where(s => s.name.Replace("(Clone)", "") == name).ToList();
        return same.Count > 1 ? name + same.IndexOf(t) : name;
    }

    static string Path(Transform t) => t.parent == null ? PathName(t) : Path(t.parent) + "/" + PathName(t);

    static GameObject Resolve(string path) => Scene.roots.SelectMany(r => r.GetComponentsInChildren<Transform>())
        .FirstOrDefault(t => t.gameObject.activeInHierarchy && Path(t) == path)?.gameObject;

    static void Show()
    {
        foreach (Transform t in Scene.roots.Where(r => r.GetComponent<Canvas>()).SelectMany(r => r.GetComponentsInChildren<Transform>()))
        {
            if (!t.gameObject.activeInHierarchy || t.GetComponentsInParentChain<CanvasGroup>().Any(g => g.alpha == 0)) continue;
            TMP_Text text = t.GetComponent<TMP_Text>();
            Image image = t.GetComponent<Image>();
            if (text && text.enabled && text.text.Length > 0) Console.WriteLine($"{Path(t)}: {text.text.Trim().Replace("\n", " / ")}");
            if (image && Scene.bars.Contains(image)) Console.WriteLine($"{Path(t)}: fill {image.fillAmount:F2}");
            else if (image && image.enabled && image.sprite) Console.WriteLine($"{Path(t)}: [{image.sprite.name}]");
            if (t.GetComponent<InputField>()) Console.WriteLine($"{Path(t)}: input \"{t.GetComponent<InputField>().text}\"");
            if (t.GetComponent<TMP_InputField>() is TMP_InputField field && field) Console.WriteLine($"{Path(t)}: input \"{field.text}\"{(field.isFocused ? " (typing)" : "")}");
        }
        Transform rig = GameObject.FindGameObjectWithTag("CameraRotator").transform;
        Console.WriteLine($"camera {(Vector2)Camera.main.transform.position}, rig {(Vector2)rig.position} turn {rig.localRotation} zoom {rig.GetChild(0).localPosition}, cursor {(Cursor.visible ? "shown" : "hidden")}");
        foreach (PlayerStats p in Engine.Live<PlayerStats>())
        {
            Console.WriteLine($"player {p.GetComponent<PlayerName>().playerName} at {(Vector2)p.transform.position} HP {p.currentHp}/{p.maxHp} MP {p.currentMp}/{p.maxMp} " +
                $"XP {p.currentXp}/{p.LevelXP} level {p.currentLevel}, name tag \"{p.GetComponentInChildren<TextMeshPro>().text}\"" +
                $"{(p.GetComponent<NetworkIdentity>().isLocalPlayer ? ", local" : "")}{(p.GetComponent<PlayerMovement>().dashing ? ", dashing" : "")}");
        }
        foreach (MobStats m in Engine.Live<MobStats>())
        {
            Console.WriteLine($"mob at {(Vector2)m.transform.position} HP {m.currentHp}/{m.maxHp} bar {m.transform.GetChild(0).localScale.x:F2}" +
                $"{(m.GetComponent<SpriteRenderer>().sharedMaterial?.name == "Outline" ? ", flash" : "")}{(m.GetComponent<MobCombat>().IsDead ? ", dying" : "")}");
        }
        foreach (GroundItem g in Engine.Live<GroundItem>())
        {
            string what = g is GroundCoin coin ? coin.type + " coins" : g.item.name.Trim();
            Console.WriteLine($"ground {what} x{Math.Max(1, g.item.amount)} at {(Vector2)g.transform.position}" +
                $"{(g.transform.GetChild(0).GetComponent<SpriteRenderer>().sharedMaterial?.name == "Outline" ? ", outlined" : "")}");
        }
        foreach (Projectile p in Engine.Live<Projectile>())
        {
            Console.WriteLine($"projectile at {(Vector2)p.transform.position}");
        }
        foreach (Indicator i in Engine.Live<Indicator>())
        {
            TextMeshPro text = i.transform.Find("TextIndicator").GetComponent<TextMeshPro>();
            Console.WriteLine($"indicator {text.text} at {(Vector2)i.transform.position} alpha {text.color.a:F2}");
        }
    }

    static IEnumerable<T> GetComponentsInParentChain<T>(this Transform t) => Chain(t).Select(go => go.GetComponent<T>()).Where(c => c != null);
}
