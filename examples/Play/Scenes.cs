// The game's scenes, built in code as the Unity scenes would hold them, from blank placeholders:
// clips carry only a name, animation steps are empty objects.
using System;
using System.Globalization;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// One sixtieth of a second per frame, so the input script's 60 frames make one second of
    /// Time.time.
    /// </summary>
    public const float FRAME = 1 / 60f;

    /// <summary>
    /// Builders must be registered before any LoadLevel name is loaded, since Load looks the name
    /// up in Application.scenes.
    /// </summary>
    public static void Start()
    {
        Application.scenes["Menu"] = Menu;
        Application.scenes["Game"] = Game;
        Application.Boot(Boot);
    }

    // one line of the input script: "<frames> [Name | Name=value] ...": a button is pressed in the first frame, an axis held through the span
    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # run no frames and leave the input as it was.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // Axes are cleared for each line, so an axis holds only for its own line's frames; Frame
        // clears buttons after the first frame.
        Input.axes.Clear();
        foreach (var word in words[1..])
        {
            var pair = word.Split('=');
            // A word with exactly one '=' is an axis, for example P1_Y=0.5 gives 0.5 in any
            // locale; any other word, even a=b=c, becomes a button name.
            if (pair.Length == 2) Input.axes[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
            else Input.buttons.Add(word);
        }
        // A count of zero or less runs no frames, yet the positions below are still printed; a
        // count that is not a number throws FormatException.
        for (int i = int.Parse(words[0]); i > 0; i--) Application.Frame(FRAME);
        for (int i = 1; i <= 4; i++)
        {
            var player = GameObject.Find("player_" + i);
            // Find skips inactive players, so players who are out or were never created print
            // nothing.
            if (player != null) Debug.Log(player.name + " " + player.transform.position);
        }
    }

    public static void Boot()
    {
        new GameObject("ActivePlayers").AddComponent<ActivePlayers>();
        var sound = new GameObject("SoundManager");
        var soundManager = sound.AddComponent<SoundManager>();
        soundManager.sourceMusic = sound.AddComponent<AudioSource>();
        soundManager.sourceFX = sound.AddComponent<AudioSource>();
        // Each public AudioClip field gets a clip named after the field, so "sound jump" in the
        // log names the field that played.
        foreach (var field in typeof(SoundManager).GetFields())
            if (field.FieldType == typeof(AudioClip)) field.SetValue(soundManager, new AudioClip { name = field.Name });
        new GameObject("CameraBG").AddComponent<CameraBG>();
    }

    public static void Menu()
    {
        var menu = new GameObject("Menu");
        menu.AddComponent<MenuManager>();
        Child("Logo", menu);
        // The four menu buttons are made inactive by Child, as the logo is.
        for (int i = 1; i <= 4; i++) Child("Player" + i, menu).AddComponent<Animation>();
    }

    public static void Game()
    {
        var ground = new GameObject("Ground") { layer = 8 };
        var box = ground.AddComponent<BoxCollider>();
        // The box spans y -1 to 0 and x and z -10 to 10, so its top face is the floor at y 0 on
        // layer 8.
        box.center = new Vector3(0, -.5f, 0);
        box.size = new Vector3(20, 1, 20);
        var controller = new GameObject("GameController").AddComponent<PELVETRO_GameController>();
        controller.player_1 = Player(1, new Vector3(-4, 0, 0));
        controller.player_2 = Player(2, new Vector3(4, 0, 0));
        controller.player_3 = Player(3, new Vector3(0, 0, -4));
        controller.player_4 = Player(4, new Vector3(0, 0, 4));
    }

    static GameObject Player(int number, Vector3 position)
    {
        var player = new GameObject("player_" + number);
        player.transform.position = position;
        var controller = player.AddComponent<PELVETRO_PlayerController>();
        controller.player_ID = "P" + number;
        controller.shadow = new GameObject("shadow_" + number);
        var animation = player.AddComponent<PELVETRO_Animation>();
        foreach (var field in typeof(PELVETRO_Animation).GetFields())
        {
            // Each public field of PELVETRO_Animation gets two inactive steps, named field_0 and
            // field_1, that last 0.1 s each.
            var steps = new[] { Child(field.Name + "_0", player), Child(field.Name + "_1", player) };
            foreach (var step in steps) step.AddComponent<Renderer>();
            field.SetValue(animation, new PELVETRO_Animation_Data { steps = steps, durations = new[] { .1, .1 } });
        }
        // The material is named color_N, which the colour test reads back from every step's
        // Renderer.
        player.AddComponent<SetMaterialToChildren>().mat = new Material { name = "color_" + number };
        return player;
    }

    // an inactive child, as the scene holds the menu's sprites and the animation steps
    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        // An inactive object's behaviours get no Start or Update until it becomes active in the
        // hierarchy.
        child.SetActive(false);
        return child;
    }
}
