// Stand-in for the engine's player: loads the scene (GameScene.Build), lets its Awake run the start-up
// and plays frames until the title screen is up. Then it reads one action a line from standard input,
// standing in for the mouse and the gamepad, delivers it to the scene as the EventSystem would and
// plays frames until input has been enabled again for a moment, printing each text that appears or
// changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UI;

public static class Program
{
    static GameScene game;
    static Dictionary<Component, string> shown = new Dictionary<Component, string>();
    static GameObject hovered;
    static bool quit;

    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Player <folder for persistentDataPath>");
            return 2;
        }
        Directory.CreateDirectory(args[0]);
        Application.persistentDataPath = Path.GetFullPath(args[0]);
        Application.quitting += () => quit = true;
        Frames.Reset();
        game = GameScene.Build();
        game.Start();
        bool up = Frames.RunUntil(() =>
        {
            PrintTexts();
            return !game.scene.screenManager.fadingScreen.activeSelf && !game.scene.inputManager.IsInputDisabled();
        });
        PrintTexts();
        string line;
        while (up && Frames.errors.Count == 0 && !quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                if (Play(line.Trim()))
                {
                    Settle();
                }
            }
            catch (Exception e)
            {
                Frames.errors.Add(e);
                Console.Error.WriteLine(e);
            }
        }
        return up && Frames.errors.Count == 0 ? 0 : 1;
    }

    /// <summary>
    /// Delivers one action; false when it could not be, after saying why.
    /// </summary>
    static bool Play(string line)
    {
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        GameObject target;
        switch (words[0])
        {
            case "click":
                target = Target(rest, Clickable);
                if (target == null)
                {
                    return false;
                }
                MoveTo(target);
                PointerEventData click = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
                if (target.GetComponent<IPointerClickHandler>() is IPointerClickHandler handler)
                {
                    handler.OnPointerClick(click);
                }
                else
                {
                    target.SendMessage("Click");
                }
                return true;
            case "watch":
                target = Target(rest, g => g.GetComponent<Icon>() != null);
                if (target == null)
                {
                    return false;
                }
                MoveTo(target);
                Input.SetMouseButton(1, true);
                target.SendMessage("Pressed", SendMessageOptions.DontRequireReceiver);
                Input.SetMouseButton(1, false);
                target.SendMessage("Unpressed", SendMessageOptions.DontRequireReceiver);
                return true;
            case "hover":
                target = Target(rest, g => Clickable(g) || g.GetComponent<IDragHandler>() != null);
                if (target == null)
                {
                    return false;
                }
                MoveTo(target);
                hovered = target;
                target.SendMessage("Select", SendMessageOptions.DontRequireReceiver);
                return true;
            case "drag":
                int to = rest.LastIndexOf(" to ");
                if (to < 0)
                {
                    Console.WriteLine("drag takes TARGET to POINT");
                    return false;
                }
                target = Target(rest.Substring(0, to).Trim(), g => g.GetComponent<IDragHandler>() != null);
                Vector2? point = target == null ? null : Point(rest.Substring(to + 4).Trim());
                if (point == null)
                {
                    return false;
                }
                Drag(target, point.Value);
                return true;
            case "wheel":
                int space = rest.LastIndexOf(' ');
                point = space < 0 ? null : Point(rest.Substring(0, space));
                if (point == null || !float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float amount))
                {
                    Console.WriteLine("wheel takes POINT AMOUNT");
                    return false;
                }
                Input.mousePosition = point.Value;
                Input.SetAxis("Mouse ScrollWheel", amount);
                Run(0.5f);
                Input.SetAxis("Mouse ScrollWheel", 0);
                return true;
            case "plug":
                InputSystem.AddDevice<XInputController>();
                return true;
            case "unplug":
            case "press":
            case "hold":
            case "release":
            case "stick":
                return Gamepad(words[0], rest);
            case "wait":
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    Console.WriteLine("wait takes SECONDS");
                    return false;
                }
                Run(seconds);
                return true;
        }
        Console.WriteLine("unknown action: " + words[0]);
        return false;
    }

    /// <summary>
    /// A press, the start of a drag, the drag to the point, the release and the end of the drag, as
    /// the EventSystem delivers them to a slider, a clock's hand or to the Draggable icons' event
    /// triggers.
    /// </summary>
    static void Drag(GameObject target, Vector2 point)
    {
        MoveTo(target);
        PointerEventData drag = new PointerEventData(EventSystem.current) { position = point };
        IPointerDownHandler down = target.GetComponent<IPointerDownHandler>();
        IBeginDragHandler begin = target.GetComponent<IBeginDragHandler>();
        if (down != null || begin != null)
        {
            down?.OnPointerDown(new PointerEventData(EventSystem.current) { position = Input.mousePosition });
            begin?.OnBeginDrag(drag);
            Input.mousePosition = point;
            target.GetComponent<IDragHandler>().OnDrag(drag);
            target.GetComponent<IEndDragHandler>()?.OnEndDrag(drag);
            return;
        }
        Input.SetMouseButton(0, true);
        target.SendMessage("Pressed");
        target.SendMessage("DragBegin");
        Input.mousePosition = point;
        target.GetComponent<IDragHandler>().OnDrag(drag);
        Frames.Step();
        Input.SetMouseButton(0, false);
        target.SendMessage("Unpressed");
        target.SendMessage("DragEnd");
    }

    /// <summary>
    /// Moves the pointer onto the target, out of the object it was hovering.
    /// </summary>
    static void MoveTo(GameObject target)
    {
        if (hovered != null && hovered != target)
        {
            hovered.SendMessage("Unselect", SendMessageOptions.DontRequireReceiver);
            hovered = null;
        }
        Input.mousePosition = target.transform.position;
    }

    static bool Gamepad(string action, string rest)
    {
        Gamepad pad = UnityEngine.InputSystem.Gamepad.current;
        if (pad == null)
        {
            Console.WriteLine("no gamepad is plugged in");
            return false;
        }
        if (action == "unplug")
        {
            InputSystem.RemoveDevice(pad);
            return true;
        }
        if (action != "stick")
        {
            if (!(pad.TryGetChildControl(rest) is ButtonControl button))
            {
                Console.WriteLine("the gamepad has no button " + rest);
                return false;
            }
            if (action != "release")
            {
                button.Press();
                Frames.Step();
            }
            if (action != "hold")
            {
                button.Release();
                Frames.Step();
            }
            return true;
        }
        bool right = rest.StartsWith("right ");
        StickControl stick = right ? pad.rightStick : pad.leftStick;
        string[] xy = (right ? rest.Substring(6) : rest).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
        {
            Console.WriteLine("stick takes X Y or right X Y");
            return false;
        }
        stick.Set(new Vector2(x, y));
        Run(0.3f);
        stick.Set(Vector2.zero);
        return true;
    }

    /// <summary>
    /// The one shown object (active in the hierarchy, not faded out) that is named by its shown text
    /// or by its path's end and takes the action, as the pointer would reach it: only inside an open
    /// popup while its background is shown, else not while the input mask is up.
    /// </summary>
    static GameObject Target(string name, Func<GameObject, bool> takes)
    {
        List<GameObject> found = Shown(name).Select(g => Taker(g.transform, takes)).Where(g => g != null).Distinct().ToList();
        if (found.Count != 1)
        {
            Console.WriteLine(found.Count == 0 ? "nothing shown is " + name
                : name + " is " + found.Count + " objects: " + string.Join(", ", found.Select(PathOf)));
            return null;
        }
        InputManager inputManager = game.scene.inputManager;
        GameObject background = inputManager.backgrounds.FirstOrDefault(b => b.activeSelf);
        Dictionary<GameObject, GameObject> popups = new Dictionary<GameObject, GameObject>
        {
            [game.scene.popup.background] = game.scene.popup.gameObject,
            [game.scene.controlsPopup.background] = game.scene.controlsPopup.gameObject,
            [game.helpManager.background] = game.helpManager.popup
        };
        if (background != null ? Taker(found[0].transform, g => g == popups[background]) == null : inputManager.inputMask.activeSelf)
        {
            Console.WriteLine(name + " is not reached: " + (background != null ? "a popup is open" : "input is disabled"));
            return null;
        }
        return found[0];
    }

    static bool Clickable(GameObject gameObject)
    {
        return gameObject.GetComponent<TextItem>() != null || gameObject.GetComponent<Icon>() != null || gameObject.GetComponent<RadioButton>() != null
            || gameObject.GetComponent<SwitchButton>() != null || gameObject.GetComponent<Illustration>() != null;
    }

    /// <summary>
    /// The object or its nearest parent that takes the action, as a text's click reaches its button.
    /// </summary>
    static GameObject Taker(Transform transform, Func<GameObject, bool> takes)
    {
        for (; transform != null; transform = transform.parent)
        {
            if (takes(transform.gameObject))
            {
                return transform.gameObject;
            }
        }
        return null;
    }

    static IEnumerable<GameObject> Shown(string name)
    {
        return game.scene.root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(g =>
            (g.GetComponent<Graphic>() == null || g.GetComponent<Graphic>().color.a > 0)
            && ((g.GetComponent<TextMeshProUGUI>() != null && g.GetComponent<TextMeshProUGUI>().text == name)
                || ("/" + PathOf(g)).EndsWith("/" + name)));
    }

    static string PathOf(GameObject gameObject)
    {
        Transform parent = gameObject.transform.parent;
        return parent == null ? gameObject.name : PathOf(parent.gameObject) + "/" + gameObject.name;
    }

    /// <summary>
    /// A point on the screen: "x,y" or the position of a shown object.
    /// </summary>
    static Vector2? Point(string point)
    {
        string[] xy = point.Split(',');
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
        {
            return new Vector2(x, y);
        }
        List<GameObject> found = Shown(point).ToList();
        if (found.Count == 0)
        {
            Console.WriteLine("nothing shown is " + point);
            return null;
        }
        return found[0].transform.position;
    }

    static void Run(float seconds)
    {
        Frames.RunUntil(() =>
        {
            PrintTexts();
            return quit;
        }, seconds);
    }

    /// <summary>
    /// Plays frames until input has stayed enabled for a second (the input mask down, or a popup
    /// shown over it), the end of a chain of fades, or the game quits.
    /// </summary>
    static void Settle()
    {
        float enabledFor = 0;
        Frames.RunUntil(() =>
        {
            PrintTexts();
            enabledFor = game.scene.inputManager.IsInputDisabled(ignoreBackgrounds: true) ? 0 : enabledFor + Frames.step;
            return quit || enabledFor >= 1;
        });
        PrintTexts();
    }

    /// <summary>
    /// Prints each text and each slider's value that appears or changes.
    /// </summary>
    static void PrintTexts()
    {
        Dictionary<Component, string> now = new Dictionary<Component, string>();
        foreach (Graphic graphic in game.scene.root.GetComponentsInChildren<Graphic>())
        {
            Slider slider = graphic.GetComponent<Slider>();
            string text = slider != null ? graphic.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture)
                : (graphic as TextMeshProUGUI)?.text;
            if (graphic.color.a > 0 && !string.IsNullOrEmpty(text))
            {
                now[graphic] = text;
                if (!shown.TryGetValue(graphic, out string before) || before != text)
                {
                    Console.WriteLine(text);
                }
            }
        }
        shown = now;
    }
}
