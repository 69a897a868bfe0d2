// Does Unity's part for src/: builds the Menu and Ingame scenes in code, runs the player loop and takes a player's input as typed lines.
using CoverShooter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        RegisterScenes();
        Run("load " + (args.Length > 0 ? args[0] : "Menu"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void RegisterScenes()
    {
        SceneManager.builders["Menu"] = BuildMenu;
        SceneManager.builders["Ingame"] = BuildIngame;
    }

    // One line of input, then one frame.
    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (words.Length > 0)
                Do(words[0], words.Skip(1).ToArray());
        }
        catch (Exception e)
        {
            Console.WriteLine((e.InnerException ?? e).Message);
        }
        SceneManager.Frame();
    }

    static void Do(string command, string[] args)
    {
        switch (command)
        {
            case "click":
                Find(args[0]).GetComponent<Button>().onClick.Invoke();
                return;
            case "key":
                Input.down = Enum.Parse<KeyCode>(args[0]);
                return;
            case "load":
                SceneManager.LoadScene(args[0]);
                return;
            case "wait":
                for (float t = 0.0625f; t < float.Parse(args[0], CultureInfo.InvariantCulture); t += 0.0625f)
                    SceneManager.Frame();
                return;
            case "tree":
                Tree(SceneManager.roots, "");
                return;
        }
        var dot = command.LastIndexOf('.');
        var type = typeof(Program).Assembly.GetTypes().FirstOrDefault(t => t.Name == command.Substring(0, Math.Max(dot, 0)))
            ?? throw new ArgumentException("No type in " + command);
        var name = command.Substring(dot + 1);
        var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        var method = type.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
        var field = type.GetField(name, flags);
        var property = type.GetProperty(name, flags);
        if (method == null && field == null && property == null)
            throw new ArgumentException("No member " + command + " with " + args.Length + " arguments");
        var target = (method?.IsStatic ?? field?.IsStatic ?? property.GetMethod.IsStatic) ? null
            : UnityEngine.Object.FindObjectsOfType<Component>().FirstOrDefault(type.IsInstanceOfType) ?? throw new ArgumentException("No active " + type.Name);
        if (method != null)
        {
            var result = method.Invoke(target, method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
            if (method.ReturnType != typeof(void))
                Show(result);
        }
        else if (args.Length == 0)
            Show(field != null ? field.GetValue(target) : property.GetValue(target));
        else if (field != null)
            field.SetValue(target, Convert(args[0], field.FieldType));
        else
            property.SetValue(target, Convert(args[0], property.PropertyType));
    }

    static void Show(object value)
    {
        Console.WriteLine(value is IEnumerable<object> list ? "[" + string.Join(", ", list) + "]" : value);
    }

    // Numbers, text and enum names as they are; a GameObject, Transform or component by its object's name ("null" for none).
    static object Convert(string text, Type type)
    {
        if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
            return type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        if (text == "null")
            return null;
        var go = Find(text);
        return type == typeof(GameObject) ? go : go.components.FirstOrDefault(type.IsInstanceOfType);
    }

    static GameObject Find(string name)
    {
        return GameObject.Find(name) ?? throw new ArgumentException("No active object named " + name);
    }

    static void Tree(IEnumerable<Transform> level, string indent)
    {
        foreach (var t in level)
        {
            var text = t.GetComponent<Text>();
            Console.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)")
                + (t.localPosition.Equals(Vector3.zero) ? "" : " at " + t.localPosition)
                + (t.localScale.Equals(Vector3.one) ? "" : " scale " + t.localScale)
                + (t.rotation.eulerAngles.z == 0 ? "" : " rotation " + t.rotation.eulerAngles.z)
                + (text != null ? " \"" + text.text + "\"" : ""));
            Tree(t.children, indent + "  ");
        }
    }

    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.SetParent(parent);
        return go;
    }

    static T Make<T>(string name, Transform parent, params Type[] types) where T : Component
    {
        return Make(name, parent, types.Append(typeof(T)).ToArray()).GetComponent<T>();
    }

    static GameObject[] Pair(string name, Transform parent)
    {
        return new[] { Make(name + "0", parent), Make(name + "1", parent) };
    }

    static void At(Component c, float x, float y, float z = 0)
    {
        c.transform.localPosition = new Vector3(x, y, z);
    }

    // Sets the serialized fields of a component, private ones too, as Unity's scene loading does: name, value, name, value...
    static void Serialize(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
    }

    static void BuildMenu()
    {
        var canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        var menu = Make<MenuScript>("Menu", canvas, typeof(RectTransform), typeof(AudioSource));
        foreach (var panel in new[] { "Main", "Shop", "DailyReward", "GetMore" })
            Make(panel, menu.transform, typeof(RectTransform));
        At(Make<Button>("Start", menu.transform.GetChild(0), typeof(RectTransform), typeof(Image)), 0, -200);
        var title = Make<Text>("MenuName", canvas, typeof(RectTransform));
        At(title, 0, 480);
        Make("EventSystem", null);
        var show = Make("ItemShowPos", null);
        Pair("Slot", show.transform);
        show.SetActive(false);
        var prefabs = Make("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);
        var characters = new GameObject[2];
        for (int i = 0; i < characters.Length; i++)
        {
            var skins = Make<SkinManager>("Character" + i, prefabs);
            skins.Hats = Pair("Hat", skins.transform);
            skins.Skins = Pair("Skin", skins.transform);
            characters[i] = skins.gameObject;
        }
        var cloth = new ClothItems { name = "ClothItems", ChainSawModels = Pair("ChainSaw", prefabs), ParachuteModels = Pair("Parachute", prefabs) };
        Serialize(menu, "MenuName", title, "CharacterPrefabs", characters, "InstagramAlert", Make("InstagramAlert", canvas), "RewardAlert", Make("RewardAlert", canvas),
            "ItemShowPos", show.transform, "clothItems", cloth, "NotEnoughRamPanel", Make("NotEnoughRamPanel", prefabs), "DisconnectedPanel", Make("DisconnectedPanel", prefabs));
        Make("Vignette", canvas);
    }

    static void BuildIngame()
    {
        var player = Make<CharacterMotor>("Player", null);
        At(player, 200, 0, 300);
        player.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        var camera = Make<ThirdPersonCamera>("Main Camera", null, typeof(Camera));
        camera.Target = player;
        var manager = Make<IngameManager>("IngameManager", null, typeof(SpawnEnemies));
        manager.Camera = camera;
        manager.StormCylinder = Make("StormCylinder", null).transform;
        At(manager.StormCylinder, 300, 0, 250);
        manager.StormCylinder.localScale = new Vector3(4, 1, 4);
        manager.Plane = Make("Plane", null).transform;
        At(manager.Plane, 0, 500, 0);
        At(Make<CharacterMotor>("Enemy1", null), 250, 0, 340);
        At(Make<CharacterMotor>("Enemy2", null), 900, 0, 100);
        var prefabs = Make("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);

        var hud = Make("HUD", null, typeof(RectTransform)).transform;
        var map = Make<MiniMapScript>("MiniMap", hud, typeof(RectTransform), typeof(Image));
        At(map, 880, 460);
        map.GetComponent<RectTransform>().sizeDelta = new Vector2(122, 122);
        map.GetComponent<Image>().color.a = 0.18f;
        map.spawnEnemies = manager.GetComponent<SpawnEnemies>();
        var mapImage = Make<Image>("Map", Make("MapMask", map.transform, typeof(RectTransform)).transform, typeof(RectTransform));
        mapImage.color.a = 96f / 255;
        var fullMapOff = Make("FullMapOff", hud, typeof(RectTransform));
        fullMapOff.SetActive(false);
        var stormBG = Make("StormBG", map.transform, typeof(RectTransform));
        stormBG.transform.localScale = new Vector3(0.917f, 0.917f, 0.917f);
        Serialize(map, "stormBG", stormBG, "stormCircle", Make("StormCircle", map.transform, typeof(RectTransform)).transform,
            "Arrow", Make("Arrow", map.transform, typeof(RectTransform)).transform, "EnemyPoint", Make("EnemyPoint", prefabs, typeof(RectTransform), typeof(Image)),
            "Map", mapImage.transform, "FullMapOff", fullMapOff);

        var modo = Make<Modo>("Modo", hud, typeof(RectTransform));
        Make<Text>("ModoText", modo.transform, typeof(RectTransform));
        modo.unityEvents = new UnityEvent[16];
        modo.mati = new Material[16];
        for (int i = 0; i < 16; i++)
        {
            int setup = i;
            modo.unityEvents[i] = new UnityEvent();
            modo.unityEvents[i].AddListener(() => Debug.Log("Modo setup " + setup + " ran"));
            modo.mati[i] = new Material { name = "Material" + i };
        }
        modo.Hider = Pair("Hider", null);
        var ramp = Make<BuildObjScript>("Ramp", prefabs);
        Make("Base", ramp.transform);
        Make("Surface", ramp.transform, typeof(Renderer));
        UnityEngine.Object.Instantiate(ramp.gameObject);
    }
}
