/*
 * Builds a whole game scene without a scene file, then plays it one text command at a time. The
 * constructor creates the managers, the UI canvas, the leaderboard row template and the table
 * objects, each under the exact name the scripts look for. It then fills each script's empty
 * public references by reflection and advances one frame. Run must be called only after that; each
 * call clicks, types, tilts, moves the ball, sends collision messages, toggles ads or prints the
 * scene, and then always advances one more frame of FrameSeconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the scene, runs the frames and turns typed commands into the
/// player's input.
/// </summary>
public class Host
{
    /// <summary>
    /// The time passed to Engine.Frame for every frame, both the one after each command and each
    /// frame of wait.
    /// </summary>
    const float FrameSeconds = 0.02f;

    /// <summary>
    /// Kept so the ball command can move it and touch can pass it as the other body in collision
    /// and trigger messages.
    /// </summary>
    readonly GameObject ball;
    /// <summary>
    /// Kept so show can print its Racket_Material and Ball_Material colors; Join fills those fields
    /// with bare materials because they start empty.
    /// </summary>
    readonly EffectManager effects;

    /// <summary>
    /// Unloads any earlier scene and builds a new one for the platform: pc, android or ios.
    /// </summary>
    public Host(string platform = "pc")
    {
        // Done first because Join and Get take the first object of a given name in Engine.Objects,
        // so objects left from an earlier Host could be found instead of this scene's.
        Engine.UnloadScene();
        // These start null but are assigned further down; the button lambdas capture the
        // variables, not their values, so a tap calls whatever manager is assigned at that time.
        UIManager ui = null;
        LeaderboardManager board = null;
        Continue offer = null;

        new GameObject("EventManager").AddComponent<EventManager>();
        // Set here because Join would leave it null: GameData is not one of the asset types Join
        // makes, and no object carries the field's name.
        new GameObject("GameDataManager").AddComponent<GameDataManager>().gameData = ScriptableObject.CreateInstance<GameData>();
        var sound = new GameObject("SoundManager");
        sound.AddComponent<SoundManager>();
        sound.AddComponent<AudioSource>();
        // A second source on the same object; show prints the state and volume of each one.
        sound.AddComponent<AudioSource>();
        var ads = new GameObject("ChartBoostManager").AddComponent<ChartBoostManager>();
        ads.showInterstitial = ads.showRewardedVideo = true;

        var canvas = Make("Canvas").transform;
        Make<Image>("Panel", canvas);
        Make<Image>("Title", canvas);
        Tap("Btn_Play", canvas, () => ui.Play_Click());
        Tap("Btn_Rateus", canvas, () => ui.Rateus_Click());
        Tap("Btn_Moregame", canvas, () => ui.MoreGame_Click());
        Tap("Btn_Setting", canvas, () => ui.Setting_Click());
        var leaderboard = Make("LeaderboardPanel", canvas, false);
        // Starts not interactable, so `click Btn_LeaderBoard` only prints that it can't be tapped
        // until something enables it.
        Tap("Btn_LeaderBoard", canvas, () => leaderboard.SetActive(true)).interactable = false;
        var rows = Make("Content", leaderboard.transform).transform;
        Tap("Btn_Close", leaderboard.transform, () => leaderboard.SetActive(false));
        var bar = Make<Image>("SettingBar", canvas);
        // The setting bar starts empty and each child starts at zero scale, so show prints `fill
        // 0.00` and `scale` for them until something changes them.
        bar.fillAmount = 0;
        Make<Image>("Btn_Share", bar.transform);
        Tap("Btn_Sound", bar.transform, () => ui.Effect_Click());
        Tap("Btn_Music", bar.transform, () => ui.Music_Click());
        Make<Image>("Btn_Info", bar.transform);
        Tap("Btn_Tutorial", bar.transform, () => ui.Tutorial_Click());
        for (int i = 0; i < bar.transform.childCount; i++)
        {
            bar.transform.GetChild(i).localScale = Vector3.zero;
        }
        Make<Text>("Text_HighScore", Make("HighScore", canvas).transform);
        // Starts inactive, so its text "00" exists but show lists the object as off.
        Make<Text>("Text_Score", Make("CurrentScore", canvas, false).transform).text = "00";
        var coins = Make<Text>("Text_Coins", canvas);
        Make<Image>("Img_Coins", canvas);
        // The name label gets its own Button, so `click Text_PlayerName` opens the name panel
        // through the leaderboard manager.
        Make<Text>("Text_PlayerName", Make("PlayerName", canvas).transform).gameObject.AddComponent<Button>().onClick.AddListener(() => board.ShowNamePanel());
        var names = Make("NamePanel", canvas, false);
        Field("InputText_PlayerFirstName", names.transform);
        Field("InputText_PlayerLastName", names.transform);
        Make<Text>("Text_NotValidate", names.transform, false).text = "Enter a first and a last name";
        Tap("Btn_NameOK", names.transform, () => ui.Name_OK());
        var tutorial = Make("Tutorial_panel", canvas, false).transform;
        Make<Image>("Tile_Image", tutorial);
        Tap("Btn_TutorialOK", tutorial, () => ui.Tutorial_Ok());
        var levelUp = Make("LevelUp_Panel", canvas, false).transform;
        Make<Image>("img_sun", levelUp);
        // The two bats start 981 units to either side of the panel's center, mirrored in x.
        Make<Image>("img_blueBat", levelUp).transform.localPosition = new Vector3(981, 162, 0);
        Make<Image>("img_redBat", levelUp).transform.localPosition = new Vector3(-981, 162, 0);
        Make<Image>("img_ball", levelUp);
        Make<Image>("img_text", levelUp).transform.localScale = new Vector3(1.53f, 1.53f, 1.53f);
        Make<Image>("img_2X", canvas).transform.localScale = Vector3.zero;

        // The leaderboard row that LeaderboardManager copies, kept out of the canvas.
        var tab = Make("Tab").transform;
        // The row's position number sits on a child of Image_position, not on the row itself.
        Make<Text>("Text", Make<Image>("Image_position", tab).transform);
        Make<Text>("name", tab);
        Make<Text>("score", tab);
        Make<Image>("GooglePlay", tab, false);
        Make<Image>("GameCenter", tab, false);

        ui = new GameObject("UIManager").AddComponent<UIManager>();
        ui.PlayerNamePanel = names;
        board = new GameObject("LeaderboardManager").AddComponent<LeaderboardManager>();
        board.Parent = rows;
        var playFab = new GameObject("PlayFabManager").AddComponent<PlayFabManager>();
        // Only the exact words "android" and "ios" select those platforms; anything else, such as
        // "pc" or a typo, sets PC and reports LinuxPlayer as the platform.
        playFab.Andriod = platform == "android";
        playFab.iOS = platform == "ios";
        playFab.PC = !playFab.Andriod && !playFab.iOS;
        Application.platform = playFab.Andriod ? RuntimePlatform.Android : playFab.iOS ? RuntimePlatform.IPhonePlayer : RuntimePlatform.LinuxPlayer;

        var table = Make("Table").transform;
        ball = Put("Ball", table, -80.84f, 1.23f, 6.219f);
        ball.tag = "Ball";
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<Collider>();
        var racket = Put("Racket", table, -80.84715f, 0.3031271f, 5.88329f);
        var controller = racket.AddComponent<RacketController>();
        var at = racket.transform.position;
        controller.Speed = 2;
        (controller.MinX, controller.MaxX, controller.MinZ, controller.MaxZ) = (at.x - 0.7f, at.x + 0.7f, at.z - 0.7f, at.z + 0.7f);
        Put("CenterPointX", table, at.x, at.y - 1, at.z);
        Put("CenterPointZ", table, at.x, at.y + 1, at.z);
        Put("Floor", table, -80.84f, -0.5f, 6.219f).AddComponent<FloorColider>();
        var panel = Make("ContinuePanel", canvas, false).transform;
        Make<Image>("circle", panel);
        Make<Image>("image_continue", panel);
        Tap("Btn_Video", panel, () => offer.WatchVideo_Click());
        Tap("Btn_Coins", panel, () => offer.Coins_Click());
        Tap("Btn_NoThanks", panel, () => offer.NoThanks_Click());
        // Added after its three buttons are made; their lambdas reach it through the captured
        // offer variable.
        offer = panel.gameObject.AddComponent<Continue>();
        Put("Camera", table, -80.84f, 2.2f, 4.2f).AddComponent<FollowCamera>();
        effects = new GameObject("EffectManager").AddComponent<EffectManager>();
        Put("HitParticle", table, at.x, at.y, at.z).AddComponent<ParticleSystem>().gameObject.SetActive(false);
        // Set directly because its text object is named Text_Coins, not Txt_Coins, so Join could
        // not find it by name.
        Put("Coin", table, -80.6f, 1.2f, 6.0f).AddComponent<Coin>().Txt_Coins = coins;
        Put("Star", table, -81.1f, 1.2f, 6.0f).AddComponent<Star>();
        Put("Clock", table, -80.84f, 1.4f, 6.4f).AddComponent<Clock>();

        // Run only after every object exists, so a field can name an object that was made after
        // its script.
        foreach (var script in Engine.Objects.SelectMany(o => o.GetComponents<MonoBehaviour>()))
        {
            Join(script);
        }
        Engine.Frame(FrameSeconds);
    }

    /// <summary>
    /// Fills the script's empty references as the engine's scene file does: each field takes the
    /// object of its own name, or the component of that object; clips, sprites and materials are
    /// made under the field's name.
    /// </summary>
    static void Join(MonoBehaviour script)
    {
        // Only public instance fields are filled; private serialized fields stay as the script
        // leaves them.
        foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = field.FieldType;
            // Skips fields that aren't engine objects and fields already set, so values set in the
            // constructor, such as PlayerNamePanel, Parent and Txt_Coins, are kept.
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type) || field.GetValue(script) is not null)
            {
                continue;
            }
            if (type == typeof(AudioClip) || type == typeof(Sprite) || type == typeof(Material))
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                // Named after the field, so show prints a sprite as `sprite` followed by that
                // field name.
                asset.name = field.Name;
                field.SetValue(script, asset);
            }
            else if (Engine.Objects.FirstOrDefault(o => o.name == field.Name) is GameObject found)
            {
                // A GameObject field takes the object itself; any other type takes the first
                // component of that type on it, or null when it has none.
                field.SetValue(script, type == typeof(GameObject) ? found : found.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType));
            }
        }
    }

    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var made = new GameObject(name);
        made.SetActive(active);
        made.transform.parent = parent;
        return made;
    }

    /// <summary>
    /// Unlike Make, the parent is required here; pass null to make a root object.
    /// </summary>
    static T Make<T>(string name, Transform parent, bool active = true) where T : Component, new() => Make(name, parent, active).AddComponent<T>();

    static GameObject Put(string name, Transform parent, float x, float y, float z)
    {
        var made = Make(name, parent);
        made.transform.localPosition = new Vector3(x, y, z);
        return made;
    }

    static void Field(string name, Transform parent)
    {
        var field = Make<InputField>(name, parent);
        // Gives the field a Text on its own object to use as its text component.
        field.textComponent = field.gameObject.AddComponent<Text>();
    }

    static Button Tap(string name, Transform parent, UnityAction onClick)
    {
        // Each button also gets an Image, so show prints its alpha and sprite.
        var button = Make<Image>(name, parent).gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Runs one command, then one frame, as a player's input falls between frames.
    /// </summary>
    public void Run(string line)
    {
        // Repeated spaces are dropped, so a blank line returns here without running a frame.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        try
        {
            switch (words[0])
            {
                case "click":
                    var button = Get<Button>(words[1]);
                    // activeInHierarchy is also false when a parent is off, so a button on a
                    // closed panel can't be tapped; when Get finds nothing it has already printed
                    // why, and the call below does nothing.
                    if (button != null && (!button.interactable || !button.gameObject.activeInHierarchy))
                    {
                        Console.WriteLine(words[1] + " can't be tapped now");
                    }
                    else
                    {
                        button?.onClick.Invoke();
                    }
                    break;
                case "type":
                    // The words after the field name are joined with single spaces, so `type F red
                    // blue` gives "red blue".
                    Get<InputField>(words[1])?.text = string.Join(" ", words.Skip(2));
                    break;
                case "tilt":
                    Input.acceleration = Vector(words);
                    break;
                case "ball":
                    ball.transform.localPosition = Vector(words);
                    break;
                case "touch":
                    var target = Get<Transform>(words[1])?.gameObject;
                    // Both messages are sent, so a script reacts whether it handles collisions or
                    // triggers.
                    target?.SendMessage("OnCollisionEnter", new Collision { gameObject = ball });
                    target?.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
                    break;
                case "wait":
                    // Seconds are rounded to whole frames: `wait 1` runs 50 frames and `wait 0.05`
                    // gives 2.5, which Math.Round takes to 2.
                    for (int n = (int)Math.Round(float.Parse(words[1]) / FrameSeconds); n > 0; n--)
                    {
                        Engine.Frame(FrameSeconds);
                    }
                    break;
                case "ads":
                    // Only the word "off" turns ads off; any other word turns them back on.
                    Chartboost.NoAds = words[1] == "off";
                    break;
                case "show":
                    // With a name, prints only that object's subtree; objects whose names start
                    // with "[", such as the tween runner and the ad screen, are hidden.
                    var roots = words.Length > 1 ? new[] { Get<Transform>(words[1]) } : Engine.Objects.Select(o => o.transform).Where(t => t.parent == null);
                    foreach (var root in roots.Where(r => r != null && !r.gameObject.name.StartsWith("[")))
                    {
                        Show(root, 0);
                    }
                    Console.WriteLine($"timeScale {Time.timeScale:0.00} volume {AudioListener.volume:0.00} racket {effects.Racket_Material.color} ball {effects.Ball_Material.color}");
                    break;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine("bad arguments: " + line);
        }
        // Runs even after an unknown command or bad arguments.
        Engine.Frame(FrameSeconds);
    }

    static Vector3 Vector(string[] words) => new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));

    static T Get<T>(string name) where T : Component
    {
        // When several objects share the name, the first one that has a T component is returned.
        var named = Engine.Objects.Where(o => o.name == name).ToList();
        var found = named.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        if (found == null)
        {
            Console.WriteLine(named.Count == 0 ? "no object named " + name : $"{name} has no {typeof(T).Name}");
        }
        return found;
    }

    /// <summary>
    /// Prints the object and what a player would see of it, then its children.
    /// </summary>
    static void Show(Transform t, int depth)
    {
        var go = t.gameObject;
        // Each level of depth indents by two spaces.
        var seen = new List<string> { new string(' ', 2 * depth) + go.name, go.activeSelf ? "on" : "off" };
        if (go.GetComponent<InputField>() is InputField field)
        {
            seen.Add($"input \"{field.text}\"");
        }
        else if (go.GetComponent<Text>() is Text text)
        {
            seen.Add($"\"{text.text}\"");
        }
        if (go.GetComponent<Image>() is Image image)
        {
            seen.Add($"alpha {image.color.a:0.00}");
            // Null entries are dropped before printing, so fill shows only below 1 and the sprite
            // only when one is set.
            seen.Add(image.fillAmount < 1 ? $"fill {image.fillAmount:0.00}" : null);
            seen.Add(image.overrideSprite == null ? null : "sprite " + image.overrideSprite.name);
        }
        if (go.GetComponent<Button>() is Button button)
        {
            seen.Add(button.interactable ? "interactable" : "not interactable");
        }
        seen.AddRange(go.GetComponents<AudioSource>().Select(s => $"source {(s.enabled ? "on" : "off")} volume {s.volume:0.00}"));
        // The test is on the local position, but the world position is printed.
        seen.Add(t.localPosition.Equals(Vector3.zero) ? null : "pos " + t.position);
        seen.Add(t.localEulerAngles.Equals(Vector3.zero) ? null : "rot " + t.localEulerAngles);
        seen.Add(t.localScale.Equals(new Vector3(1, 1, 1)) ? null : "scale " + t.localScale);
        Console.WriteLine(string.Join(" ", seen.Where(s => s != null)));
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), depth + 1);
        }
    }
}
