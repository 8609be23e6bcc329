// The level as the scene would hold it, built in code, and the host's part of each frame.
using System;
using System.Linq;
using System.Reflection;
using BE.Core;
using BE.PlayerInput;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Level
{
    public const string Name = "Level";
    /// <summary>
    /// Only the ground gets this layer; Player's mask 1 &lt;&lt; 8 = 256 makes the ground check see
    /// nothing else, as every other object stays on layer 0.
    /// </summary>
    private const int GroundLayer = 8;

    public static GameObject P1, P2, Coin;

    /// <summary>Sets up the level's axes and buttons and registers the scene; LevelLoader.LoadLevel(Name) loads it.</summary>
    public static void Register()
    {
        // Both players' keys start at rest, e.g. n = 2 gives Horizontal2, Vertical2, Jump2 and
        // Throw2; Hold accepts only keys made here, and reading an unknown axis or button throws.
        foreach (var n in new[] { 1, 2 })
        {
            Input.Axes["Horizontal" + n] = Input.Axes["Vertical" + n] = 0;
            Input.Buttons["Jump" + n] = Input.Buttons["Throw" + n] = false;
        }
        SceneManager.Register(Name, Build);
    }

    /// <summary>Holds the named axes (AXIS=VALUE) and buttons, all others at rest; false for a word it can't read.</summary>
    public static bool Hold(params string[] words)
    {
        // Every key returns to rest first, so anything not named in this call is released.
        foreach (var axis in Input.Axes.Keys.ToList()) Input.Axes[axis] = 0;
        foreach (var button in Input.Buttons.Keys.ToList()) Input.Buttons[button] = false;
        foreach (var word in words)
        {
            // E.g. Horizontal1=-0.5 sets that axis and Jump1 presses that button, while Jump1=1,
            // an unknown name or an unreadable number returns false with the earlier words already
            // applied; the number follows the current culture, which Program sets to invariant.
            var parts = word.Split('=');
            if (parts.Length == 2 && Input.Axes.ContainsKey(parts[0]) && float.TryParse(parts[1], out var value))
                Input.Axes[parts[0]] = value;
            else if (parts.Length == 1 && Input.Buttons.ContainsKey(word))
                Input.Buttons[word] = true;
            else
                return false;
        }
        return true;
    }

    /// <summary>One engine frame, then the carry animation's event on each player that has the coin.</summary>
    public static void Frame()
    {
        // The engine frame runs first, so hasCoin is read as this frame's scripts left it; the
        // lookup relies on the Sprite child that Player builds.
        Engine.Frame();
        foreach (var sprite in new[] { P1, P2 }.Select(p => p.transform.Find("Sprite").gameObject))
        {
            if (sprite.GetComponent<Animator>().GetBool("hasCoin")) sprite.SendMessage("SetSquatAnimationTime");
        }
    }

    /// <summary>The editor's part for a selected object; false when no object has that name.</summary>
    public static bool Select(string name)
    {
        // Takes the first object with that name among active ones, in creation order;
        // OnDrawGizmosSelected then runs on each of its scripts that defines it.
        var selected = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.name == name);
        selected?.gameObject.SendMessage("OnDrawGizmosSelected");
        return selected != null;
    }

    private static void Build()
    {
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        // Ground top is at y 0 and it spans x -7 to 7; having no Rigidbody2D, it is what falling
        // bodies rest on.
        var ground = Make("Ground", null, 0, -1, 14, 2);
        ground.layer = GroundLayer;
        P1 = Player("P1", -3, 1);
        P2 = Player("P2", 3, 2);
        // P2 starts facing left and its children mirror with it: its Catcher at local x 0.6 sits
        // at world x 3 - 0.6 = 2.4.
        P2.transform.localScale.x = -1;

        Coin = Make("Coin", null, 0, 1, 0.5f, 0.5f);
        Coin.AddComponent<Rigidbody2D>();
        Coin.AddComponent<Animator>();
        Coin.AddComponent<CoinController>();
        // Its Collider2D finds the coin's Rigidbody2D as its body, so the physics step reports no
        // trigger contact between it and the coin's own box.
        var sound = Make("SoundCtrl", Coin.transform, 0, 0, 0.6f, 0.6f, true);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<OnCollidePlaySound>();

        Trigger("CoinSlot", -4.5f, 0.5f, 1, 1, true, () => manager.RestartLevel(true)).AddComponent<AudioSource>();
        Trigger("Pit", 0, -6, 40, 2, false, () => manager.RestartLevel(false));
    }

    private static GameObject Player(string name, float x, int n)
    {
        var root = Make(name, null, x, 0.5f, 1, 1);
        root.AddComponent<Rigidbody2D>();
        root.AddComponent<AudioSource>();
        var input = root.AddComponent<InputController>();
        // Build runs before any Awake or Start, so each script has these fields from its first
        // message; n = 1 gives Horizontal1 and the other keys Register made.
        Set(input, "_horizontalAxisName", "Horizontal" + n);
        Set(input, "_verticalAxisName", "Vertical" + n);
        Set(input, "_jumpButtonName", "Jump" + n);
        Set(input, "_throwButtonName", "Throw" + n);
        var checker = root.AddComponent<GroundChecker>();
        // 0.2 taller than the 1-high body, so around the root's centre it reaches 0.1 below the
        // feet into the ground.
        Set(checker, "_checkBoxSize", new Vector2(0.9f, 1.2f));
        Set(checker, "_groundCheckMask", new LayerMask { value = 1 << GroundLayer });
        var controller = root.AddComponent<PlayerController>();
        var thrower = root.AddComponent<CoinThrower>();
        var stamina = root.AddComponent<StaminaController>();
        stamina.StaminaBar = root.AddComponent<Slider>();

        // As a child it stays 0.6 ahead of the player in the facing direction, and it shares the
        // player's body, so it gets no contact with the player's own box.
        var catcherObject = Make("Catcher", root.transform, 0.6f, 0, 0.5f, 1);
        var catcher = catcherObject.AddComponent<CoinCatcher>();
        Set(catcher, "_coinPivotUpper", Make("CoinPivotUpper", catcherObject.transform, 0, 0.3f).transform);
        Set(catcher, "_coinPivotLower", Make("CoinPivotLower", catcherObject.transform, 0, -0.3f).transform);
        Set(catcher, "_coinPivot", Make("CoinPivot", catcherObject.transform, 0, 0.3f).transform);
        stamina.Catcher = catcher;

        var aim = Make("Aim", root.transform, 0, 0);
        aim.SetActive(false);
        var sprite = Make("Sprite", root.transform, 0, 0);
        var animator = sprite.AddComponent<Animator>();
        var functions = sprite.AddComponent<PlayerAnimationFunctions>();
        Set(functions, "_staminaController", stamina);
        Set(functions, "_animator", animator);

        Set(controller, "_coinCatcher", catcher);
        Set(controller, "_animator", animator);
        Set(thrower, "_coinCatcher", catcher);
        Set(thrower, "_coinPivot", aim.transform);
        return root;
    }

    private static GameObject Trigger(string name, float x, float y, float width, float height, bool onlyOnCoin, Action onWin)
    {
        var trigger = Make(name, null, x, y, width, height, true);
        var coinTrigger = trigger.AddComponent<CoinTrigger>();
        var onWinEvent = new UnityEvent();
        onWinEvent.AddListener(onWin);
        Set(coinTrigger, "_onWin", onWinEvent);
        Set(coinTrigger, "_onlyOnCoin", onlyOnCoin);
        return trigger;
    }

    /// <summary>An object at a local position, with a box collider when it has a size.</summary>
    private static GameObject Make(string name, Transform parent, float x, float y, float width = 0, float height = 0, bool trigger = false)
    {
        var made = new GameObject(name);
        made.transform.parent = parent;
        made.transform.localPosition = new Vector3(x, y, 0);
        if (width > 0)
        {
            var box = made.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
        }
        return made;
    }

    /// <summary>Sets a serialized field by its name, as the scene does.</summary>
    private static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
}
