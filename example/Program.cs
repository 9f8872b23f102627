using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the scene a Unity scene file would hold, feeds typed commands as input and
/// prints the state as text where a renderer would draw.
/// </summary>
public static class Game
{
    public static void Main(string[] args)
    {
        // int.Parse throws on an argument that is not a whole number; with no argument the stage
        // is 1.
        Build(args.Length > 0 ? int.Parse(args[0]) : 1);
        Console.Write(State());
        string line;
        // The loop ends when ReadLine returns null, at the end of the input.
        while ((line = Console.ReadLine()) != null)
        {
            if (Run(line)) Console.Write(State());
            else Console.WriteLine($"unknown command: {line}");
        }
    }

    public static void Build(int stage)
    {
        // Must come first: every GameObject constructor adds itself to Engine.scene, and Clear
        // also resets Time, Input and the ignored layer pairs left from an earlier build.
        Engine.Clear();
        // Layer 8 stops colliding with layers 6 and 7, the layers given below to the walking enemy
        // and to the shooting enemy and bullet; the tests expect a hurt player to sit on layer 8.
        Physics2D.IgnoreLayerCollision(8, 6);
        Physics2D.IgnoreLayerCollision(8, 7);
        // Without a Rigidbody2D the ground is a static solid; 1 high and centred at y = -1, its
        // top is at y = -0.5, so a 1-high body rests with its centre at y = 0.
        Box(At(new GameObject("Ground"), 0, -1), 40, 1);
        foreach (var x in new[] { -10f, 10f })
            Box(At(new GameObject("Wall") { tag = "Wall" }, x, 3), 1, 10).isTrigger = true;

        var bullet = Body("Bullet", "EnemyBullet", 7, 0.3f);
        // With gravity off, a bullet keeps whatever velocity it is given.
        bullet.GetComponent<Rigidbody2D>().gravityScale = 0;
        bullet.AddComponent<Bullet>();

        var walker = EnemyPrefab("GEnemy", 6);
        var walking = walker.AddComponent<GEnemy>();
        walking.MoveSpeed = 1.5f;
        // Set goes through reflection, so the field need not be public.
        Set(walking, "backpow", 6f);
        Bar(walker);

        var shooter = EnemyPrefab("AEnemy", 7);
        var shooting = shooter.AddComponent<AEnemy>();
        shooting.Bullet = bullet;
        shooting.Attackdelay = 2;
        shooting.range = 5;
        shooting.movespeed = 1;
        Bar(shooter);

        var pack = Body("Pack", "Pack", 9, 0.5f);
        pack.GetComponent<BoxCollider2D>().isTrigger = true;
        var packing = pack.AddComponent<Pack>();
        packing.boxSize = new Vector2(0.5f, 0.5f);
        // The child sits at the pack's centre; its collider has no body of its own, so
        // attachedRigidbody finds the pack's by walking up the parents.
        packing.sub = Child(pack, "sub");
        Box(packing.sub, 0.5f, 0.5f);

        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.Stagenum = stage;
        // The arrays are per stage: Build reads index 1 for stage 2 below, and the tests check
        // stage 1 against index 0.
        Set(gm, "Genemynum", new[] { 2, 1 });
        Set(gm, "Aenemynum", new[] { 1, 1 });
        gm.gHp = new[] { 3, 5 };
        gm.sHP = new[] { 2, 4 };
        gm.spawn = At(new GameObject("Spawn"), 6, 0);
        gm.Aspawn = At(new GameObject("ASpawn"), 4, 0);
        // Both slots of each kind share one template.
        gm.Genem1 = gm.Genem2 = walker;
        gm.Aenem1 = gm.Aenem2 = shooter;

        var player = At(Body("Player", "Player", 1, 1), -6, 0);
        player.AddComponent<Animator>();
        var p = player.AddComponent<Player>();
        p.Render = player.AddComponent<SpriteRenderer>();
        p.Hpsys = player.AddComponent<PlayerHP>();
        p.pos = Child(player, "pos").transform;
        p.movesp = 8;
        p.maxsp = 5;
        p.jumpow = 7;
        p.backpow = 4;
        p.Atkdmg = 1;
        p.Atktime = 0.5f;
        p.maxHP = 3;
        Set(p, "Hp", 3);
        p.packpow = 6;
        p.maxcharge = 3;
        p.prepack = pack;
        p.boxSize = new Vector2(1.5f, 1);
        p.TopSize = new Vector2(1.5f, 1.5f);
        // Vector2 is a struct, so GuardSize receives a copy; changing boxSize later leaves it as
        // it is.
        p.GuardSize = p.boxSize;
        var packbar = new GameObject("PackBar");
        p.packbar = packbar.AddComponent<Fillpack>();
        p.packbar.Packbar = packbar.AddComponent<Slider>();

        // A size of 0 makes Body skip the collider, so the square takes part in no contact at all.
        var square = At(Body("square", "Untagged", 0, 0), 0, 4);
        square.GetComponent<Rigidbody2D>().gravityScale = 0;
        square.AddComponent<square>();

        // Runs only after every field above holds its template; Engine.Prefab removes each
        // template and its children from the scene list, so they get no Start or Update and Find
        // and Engine.All no longer see them.
        foreach (var prefab in new[] { bullet, walker, shooter, pack }) Engine.Prefab(prefab);
        // The one pack in play starts at x = -8.7, just inside the left wall's inner face at x =
        // -9.5.
        UnityEngine.Object.Instantiate(pack, new Vector3(-8.7f, 0), Quaternion.identity);
        if (stage == 2)
        {
            // Stage 2 places one enemy of each kind at the spawn points with the index 1 HP; any
            // other stage places none here.
            UnityEngine.Object.Instantiate(walker, gm.spawn.transform.position, Quaternion.identity).GetComponent<Enemy>().Hp = gm.gHp[1];
            UnityEngine.Object.Instantiate(shooter, gm.Aspawn.transform.position, Quaternion.identity).GetComponent<Enemy>().Hp = gm.sHP[1];
        }
    }

    static GameObject At(GameObject g, float x, float y)
    {
        // The Transform setter moves the object's children by the same amount.
        g.transform.position = new Vector3(x, y);
        return g;
    }

    static BoxCollider2D Box(GameObject g, float width, float height)
    {
        var box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    static GameObject Body(string name, string tag, int layer, float size)
    {
        var g = new GameObject(name) { tag = tag, layer = layer };
        g.AddComponent<Rigidbody2D>();
        if (size > 0) Box(g, size, size);
        return g;
    }

    static GameObject EnemyPrefab(string tag, int layer)
    {
        var g = Body(tag, tag, layer, 1);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Enemy>();
        return g;
    }

    static void Bar(GameObject enemy) => enemy.AddComponent<EnemyHP_Bar>().hpbar = Child(enemy, "HPBar").AddComponent<Slider>();

    /// <summary>
    /// Starting at the parent's position gives an offset of zero, and later parent moves carry the
    /// child along.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.position = parent.transform.position;
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Sets a field as the scene file would, [SerializeField] private ones included.
    /// </summary>
    public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);
    public static object Get(object target, string field) => Field(target, field).GetValue(target);
    /// <summary>
    /// Searches the runtime type only; a private field declared on a base class is not found. A
    /// name that matches nothing gives null, and SetValue or GetValue then throws.
    /// </summary>
    static FieldInfo Field(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>
    /// Runs one typed command; false when the command is unknown.
    /// </summary>
    public static bool Run(string line)
    {
        // Dropping empty entries tolerates repeated spaces; a blank line has no first word, so
        // FirstOrDefault gives null and the command counts as unknown.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The second word is the frame count: "right 20" runs 20 frames; a missing or non-numeric
        // count gives 1, and 0 or a negative count runs no frame.
        int frames = words.Length > 1 && int.TryParse(words[1], out var n) ? n : 1;
        switch (words.FirstOrDefault())
        {
            case "left":
            case "right":
                Input.SetAxis("Horizontal", words[0] == "left" ? -1 : 1);
                Engine.Frame(frames);
                // The axis is reset so that it holds only for this command's frames.
                Input.SetAxis("Horizontal", 0);
                return true;
            case "guard":
                Input.Hold("S", true);
                Engine.Frame(frames);
                Input.Hold("S", false);
                return true;
            case "jump":
            case "attack":
            case "pack":
            case "esc":
                // Maps "jump", "attack" and "pack" to "Jump", "Attack" and "Pack", and "esc" to
                // the KeyCode name "Escape"; a press lasts one frame, so "jump 10" presses once
                // and then runs 9 more frames.
                Input.Press(words[0] == "esc" ? "Escape" : char.ToUpper(words[0][0]) + words[0].Substring(1));
                Engine.Frame(frames);
                return true;
            case "wait":
                Engine.Frame(frames);
                return true;
            case "gizmos":
                // Advances no time; returning true still makes Main print the state.
                Engine.DrawGizmos();
                return true;
            default:
                return false;
        }
    }

    public static string State()
    {
        var s = new StringBuilder($"t={Time.time:0.00}s timeScale={Time.timeScale}\n");
        // Find sees active objects only, so this expects an active object named Player.
        var p = GameObject.Find("Player").GetComponent<Player>();
        // Casting to Vector2 drops z and prints both coordinates with two decimals.
        s.Append($"player at {(Vector2)p.transform.position} HP {Get(p, "Hp")}/{p.maxHP} layer {p.gameObject.layer} alpha {p.Render.color.a}");
        s.Append($" jump {p.GetComponent<Animator>().GetBool("Jump")} pack {p.pack} charge {p.chargepack:0.00} bar {p.packbar.Packbar.value:0.00}\n");
        // Engine.All lists only active scene objects, so the templates removed by Engine.Prefab
        // never appear here.
        foreach (var e in Engine.All<Enemy>())
            s.Append($"{e.tag} at {(Vector2)e.transform.position} HP {e.Hp}/{e.maxhp} bar {e.GetComponent<EnemyHP_Bar>().hpbar.value:0.00} sight {e.Psight}\n");
        foreach (var b in Engine.All<Bullet>()) s.Append($"bullet at {(Vector2)b.transform.position}\n");
        foreach (var k in Engine.All<Pack>()) s.Append($"pack at {(Vector2)k.transform.position} sub {(k.sub.activeSelf ? "shown" : "hidden")}\n");
        foreach (var q in Engine.All<square>()) s.Append($"square at {(Vector2)q.transform.position}\n");
        return s.ToString();
    }
}
