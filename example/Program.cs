// The host example: does what the engine would do with the game's scenes, and takes typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Numbers in commands and call arguments are read with a dot for decimals, whatever the
    /// machine's culture, so "0.5" parses the same everywhere.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public static void Main()
    {
        Start();
        string line;
        // Reads commands until standard input ends, when ReadLine gives null, and prints each
        // reply on its own line.
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Command(line));
        }
    }

    // Starts afresh: the persistent DataController is made once, then MainMenu loads.
    public static void Start()
    {
        PlayerLoop.Reset();
        // Scene builders are registered before the first load, since LoadScene asks for MainMenu
        // by the name AddAll registers it under.
        Scenes.AddAll();
        PlayerLoop.Build(() =>
        {
            var data = new GameObject("DataController").AddComponent<DataController>();
            data.keyboardMode = true;
            data.devMode = false;
        });
        SceneManager.LoadScene("MainMenu");
        PlayerLoop.EndOfFrame();
        PlayerLoop.Frame();
    }

    public static string Command(string line)
    {
        // Splits on spaces and drops empty words, so extra spaces do no harm; a blank line gives
        // an empty reply.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // A missing word, a number that does not parse or an unknown object name throws, and the
        // catch turns it into an error reply instead of ending the loop.
        try
        {
            switch (words[0])
            {
                // The form is call Type.Method followed by the arguments; every word after the
                // target is passed to the method.
                case "call": return Call(words[1], words.Skip(2).ToArray());
                case "slider":
                    Find(words[1]).GetComponent<Slider>().value = Number(words[2]);
                    Step();
                    return "ok";
                case "axis":
                    // The axis stays set across frames and no frame runs here, so it takes effect
                    // on later frames, for instance under run.
                    Input.SetAxis(words[1], Number(words[2]));
                    return "ok";
                case "press":
                    // Step runs at once so that a frame sees the press.
                    Input.PressButton(words[1]);
                    Step();
                    return "ok";
                case "run":
                    // Seconds become frames: the time over the loop's fixed step, rounded. With a
                    // step of 0.1, run 0.5 gives 5 frames, and zero or a negative time runs none.
                    for (int i = (int)Math.Round(Number(words[1]) / PlayerLoop.step); i > 0; i--) PlayerLoop.Frame();
                    return "ok";
                case "place":
                    // Moves an object at once with z set to 0, without running a frame.
                    Find(words[1]).transform.position = new Vector3(Number(words[2]), Number(words[3]), 0);
                    return "ok";
                case "show": return Show();
            }
        }
        catch (Exception e)
        {
            // A method called through reflection has its own exception wrapped, so the inner
            // message is the one reported.
            return "error: " + (e.InnerException ?? e).Message;
        }
        return "unknown command: " + words[0];
    }

    // One frame, and one more after a scene has loaded, so that its scripts have started.
    static void Step()
    {
        int scene = SceneManager.GetActiveScene().handle;
        PlayerLoop.Frame();
        if (SceneManager.GetActiveScene().handle != scene) PlayerLoop.Frame();
    }

    static float Number(string word) => float.Parse(word, Invariant);

    /// <summary>
    /// Searches every object, inactive ones too, and takes the first with exactly that name; no
    /// match throws, and Command reports that as an error.
    /// </summary>
    static GameObject Find(string name) =>
        PlayerLoop.All().FirstOrDefault(g => g.name == name) ?? throw new ArgumentException("no object " + name);

    // What a UI button or scene event does: a public method of a script in the scene, then a step.
    static string Call(string target, string[] args)
    {
        string[] parts = target.Split('.');
        // Only active objects count, and the first script whose class name equals the part before
        // the dot is used; a target without a dot throws on parts[1], which is reported as an
        // error.
        Component script = PlayerLoop.All().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == parts[0]);
        if (script == null) return "no " + parts[0] + " in the scene";
        // Among the public methods with that name, the first with as many parameters as words
        // given is picked, so overloads are told apart only by their count.
        MethodInfo method = script.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == args.Length);
        if (method == null) return "no " + target + " taking " + args.Length + " arguments";
        // Each word is converted to its parameter's type, for example "3" to int or "0.5" to
        // float; a word that does not convert throws.
        object[] values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, Invariant)).ToArray();
        object result = method.Invoke(script, values);
        Step();
        // A method that returns nothing gives null, hence "ok".
        return result == null ? "ok" : result.ToString();
    }

    static string Show()
    {
        var text = new StringBuilder("scene: " + SceneManager.GetActiveScene().name + "\n");
        var objects = PlayerLoop.All().ToList();
        foreach (GameObject go in objects)
        {
            if (go.GetComponent<Text>() != null) text.Append($"text {go.name}: {go.GetComponent<Text>().text}\n");
            if (go.GetComponent<Button>() != null) text.Append($"button {go.name}: {(go.GetComponent<Button>().interactable ? "on" : "off")}\n");
            if (go.GetComponent<Slider>() != null) text.Append($"slider {go.name}: {go.GetComponent<Slider>().value}\n");
            if (go.name.StartsWith("Panel")) text.Append($"panel {go.name}: {(go.activeInHierarchy ? "shown" : "hidden")}\n");
            if (go.GetComponent<AudioSource>() != null) text.Append($"music {go.GetComponent<AudioSource>().clip.name}: volume {go.GetComponent<AudioSource>().volume}\n");
            // The player line needs a GameController, which only level scenes make; HP and SP are
            // read from that controller's gameData.
            if (go.GetComponent<PlayerController>() != null && GameController.instance != null)
            {
                GameData d = GameController.instance.gameData;
                text.Append($"player: HP {d.hp}/{d.hpMax} SP {d.sp}/{d.spMax}, {Body(go)}\n");
            }
            // Enemies are listed only while active, so one still under the inactive EnemySpawner
            // is left out.
            if (go.GetComponent<EnemyController>() != null && go.activeInHierarchy)
                text.Append($"enemy {go.name}: HP {go.GetComponent<EnemyController>().hp}, {Body(go)}\n");
        }
        // A second pass lists positions only: weapons, shots, cameras, backgrounds, potions and
        // objects whose names end in Drop.
        foreach (GameObject go in objects.Where(g => g.GetComponent<WeaponController>() != null || g.GetComponent<ProjectileController>() != null
            || g.GetComponent<EnemyWeaponController>() != null || g.GetComponent<Camera>() != null || g.GetComponent<Parallax>() != null
            || g.GetComponent<HPPotionController>() != null || g.name.EndsWith("Drop")))
            text.Append($"{go.name} at {go.transform.position}\n");
        GameData save = DataController.instance.gameData;
        text.Append("save:" + Fields(save) + "\n");
        // currentChapter is used as an index into chapterData.
        ChapterData chapter = save.chapterData[save.currentChapter];
        text.Append("chapter " + chapter.chapterNumber + ":" + Fields(chapter) + "\n");
        text.Append("unlocked: " + string.Join(",", save.chapterData.Where(c => c.isUnlocked).Select(c => c.chapterNumber)));
        return text.ToString();
    }

    static string Body(GameObject go)
    {
        var animator = go.GetComponent<Animator>();
        // Expects a SpriteRenderer, Animator and Rigidbody2D, which Level gives the player and
        // every enemy; an empty animator state adds no playing part.
        return $"{(go.activeInHierarchy ? "at" : "gone from")} {go.transform.position}, facing {(go.GetComponent<SpriteRenderer>().flipX ? "left" : "right")}, "
            + $"state {animator.GetInteger("State")}{(animator.state == "" ? "" : " playing " + animator.state)}, velocity {go.GetComponent<Rigidbody2D>().velocity}";
    }

    /// <summary>
    /// Only public fields of primitive type or string are shown, so collections such as chapterData
    /// stay out of the save line.
    /// </summary>
    static string Fields(object data) => string.Concat(data.GetType().GetFields()
        .Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(string))
        .Select(f => " " + f.Name + "=" + Convert.ToString(f.GetValue(data), Invariant)));
}
