/*
 * Builds the game scene by hand. Build resets the engine, then creates the camera, the GameManager
 * with its two prefabs, the score texts, the striker with its child target, two holders, four
 * corner holes and four borders. CoinSet and Hand create their objects and then call
 * Engine.MakePrefab, so those objects stay out of the scene until the manager is given them. Disc,
 * Holder and Border share the body and collider setup. Serialize fills private fields by
 * reflection in place of Unity's loader, so every field name must match the script's field
 * exactly.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The objects that the game's scene and its two prefabs ("coin set" and "hand") would hold, with the scripts'
// own names and tags, their serialized fields set as Unity's loader would, and blank placeholder art.
public static class Board
{
    private static readonly AudioClip dragClip = new AudioClip("striker drag", 0.5f);
    private static readonly AudioClip foulClip = new AudioClip("foul", 0.5f);
    private static readonly AudioClip moveOutClip = new AudioClip("move out", 0.3f);
    private static readonly AudioClip edgeClip = new AudioClip("edge", 0.2f);
    private static readonly AudioClip coinClip = new AudioClip("coin", 0.2f);
    private static readonly AudioClip holeClip = new AudioClip("hole", 0.4f);

    // Clears whatever scene there was and loads the board.
    public static void Build()
    {
        // This call goes first. It empties the scene, pending Invoke calls, time, touch, player
        // prefs and trigger contacts, so only the objects made below exist afterwards.
        Engine.Reset();

        var camera = new GameObject("Main Camera");
        // With orthographic size 5 and a screen 960 pixels high, one unit is 96 pixels. The
        // striker's start (0, -1.77) therefore maps to about (270, 310) on screen, which is how
        // Program turns board gestures into touches through Camera.main.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();

        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        // Each prefab is fully built before it is handed over.
        Serialize(manager, "coinSet", CoinSet());
        Serialize(manager, "tutorial", Hand());

        new GameObject("Player 1").AddComponent<Text>();
        new GameObject("Player 2").AddComponent<Text>();
        new GameObject("Game Over Panel").AddComponent<Animator>();

        // The striker has radius 0.175 and mass 1, against 0.11 and 0.5 for a coin. With
        // inverse-mass weights 1 and 2, a coin overlapping the striker takes two thirds of the
        // push-apart.
        GameObject striker = Disc("striker", new Vector3(0f, -1.77f, 0f), 0.175f, 1f);
        striker.tag = "Stricker";
        striker.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
        var strikerScript = striker.AddComponent<StrickerScript>();
        Serialize(strikerScript, "strickerDragClip", dragClip);
        Serialize(strikerScript, "foulClip", foulClip);
        Serialize(strikerScript, "moveOutClip", moveOutClip);

        var dots = new GameObject("Dots");
        for (int i = 0; i < 6; i++)
        {
            var dot = new GameObject("Dot");
            dot.transform.parent = dots.transform;
            dot.AddComponent<Renderer>();
        }

        var target = new GameObject("target");
        target.transform.parent = striker.transform;
        target.transform.localPosition = Vector3.zero;
        target.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        target.AddComponent<Renderer>();
        target.AddComponent<TargetScript>();

        Holder("StrickerHlderDown", -3.1f).AddComponent<HolderDown>();
        Holder("StrickerHolderUp", 3.1f).AddComponent<HolderUp>();

        float[,] corners = { { 2.33f, 2.33f }, { -2.33f, 2.33f }, { -2.33f, -2.33f }, { 2.33f, -2.33f } };
        for (int i = 0; i < 4; i++)
        {
            var hole = new GameObject("Corner" + (i + 1)) { tag = "hole" };
            hole.transform.position = new Vector3(corners[i, 0], corners[i, 1], 0f);
            var mouth = hole.AddComponent<CircleCollider2D>();
            // A hole has no body, so it pairs only with bodies, and the pair counts as a trigger
            // contact. A coin's solid circle enters once the centres are closer than 0.2 + 0.11 =
            // 0.31. For example, a coin at (2.1, 2.1) is 0.325 away and not yet in.
            mouth.radius = 0.2f;
            mouth.isTrigger = true;
        }

        // Each border is 0.3 thick and centred 2.7 out, so its inner face is at 2.55. Its 5.7
        // length reaches ±2.85, which closes the corners. Borders have no body, so they collide
        // only with bodies.
        Border(new Vector3(0f, 2.7f, 0f), new Vector2(5.7f, 0.3f));
        Border(new Vector3(0f, -2.7f, 0f), new Vector2(5.7f, 0.3f));
        Border(new Vector3(2.7f, 0f, 0f), new Vector2(0.3f, 5.7f));
        Border(new Vector3(-2.7f, 0f, 0f), new Vector2(0.3f, 5.7f));
    }

    // The queen at the centre, six coins on a ring of 0.23 and twelve on 0.46, white and black in turn.
    private static GameObject CoinSet()
    {
        var set = new GameObject("coin set");
        // SceneObjects walks only the roots and their children, so every coin later parented to
        // the set stays out of the scene as well.
        Engine.MakePrefab(set);

        Coin<QueenCoinScript>(set, "red_coin", Vector3.zero, 0);
        int number = 1;
        // Two coins touch when their centres are 0.22 apart. Neighbours on the inner ring are 0.23
        // apart (60 degrees on radius 0.23), and on the outer ring about 0.238, so the solid
        // circles start just apart while their 0.12 triggers already overlap.
        foreach (var (count, ring) in new[] { (6, 0.23f), (12, 0.46f) })
        {
            for (int i = 0; i < count; i++)
            {
                double angle = 2 * System.Math.PI * i / count;
                var position = new Vector3(ring * (float)System.Math.Cos(angle), ring * (float)System.Math.Sin(angle), 0f);
                // Even steps are white, so i = 0 gives (0.23, 0) as white coin number 1. The queen
                // is number 0, and the rings hold numbers 1 to 6 and 7 to 18, each half white and
                // half black.
                if (i % 2 == 0)
                {
                    Coin<NormalCoinScript>(set, "white_coin", position, number++);
                }
                else
                {
                    Coin<NormalCoinScript>(set, "black_coin", position, number++);
                }
            }
        }

        return set;
    }

    private static void Coin<T>(GameObject set, string name, Vector3 position, int coinNumber) where T : MonoBehaviour, new()
    {
        GameObject coin = Disc(name, position, 0.11f, 0.5f);
        coin.transform.parent = set.transform;
        var script = coin.AddComponent<T>();
        Serialize(script, "edgeClip", edgeClip);
        Serialize(script, "coinClip", coinClip);
        Serialize(script, "holeClip", holeClip);
        Serialize(script, "coinNumber", coinNumber);
    }

    // The tutorial's hand, on the bottom holder.
    private static GameObject Hand()
    {
        var hand = new GameObject("hand");
        Engine.MakePrefab(hand);
        hand.transform.position = new Vector3(0f, -3.1f, 0f);
        hand.AddComponent<Renderer>();
        hand.AddComponent<TutorialScript>();
        return hand;
    }

    // A round body: a solid circle, added first, and a slightly larger trigger circle.
    private static GameObject Disc(string name, Vector3 position, float radius, float mass)
    {
        var disc = new GameObject(name);
        disc.transform.position = position;
        disc.AddComponent<Renderer>().material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
        var body = disc.AddComponent<Rigidbody2D>();
        body.mass = mass;
        body.drag = 1f;
        disc.AddComponent<CircleCollider2D>().radius = radius;
        var trigger = disc.AddComponent<CircleCollider2D>();
        // A disc's trigger is never paired with its own solid circle. Against another disc,
        // though, its reach is 0.01 larger than the two solids', so OnTriggerEnter2D arrives
        // before the solid circles are pushed apart.
        trigger.radius = radius + 0.01f;
        trigger.isTrigger = true;
        disc.AddComponent<AudioSource>();
        return disc;
    }

    // A holder knob with the trigger box under it that the touches hit.
    private static GameObject Holder(string name, float y)
    {
        var knob = new GameObject(name);
        knob.transform.position = new Vector3(0f, y, 0f);
        knob.AddComponent<Renderer>();

        var box = new GameObject("holder") { tag = "holder" };
        box.transform.parent = knob.transform;
        box.transform.localPosition = Vector3.zero;
        var area = box.AddComponent<BoxCollider2D>();
        area.size = new Vector2(3.2f, 0.4f);
        area.isTrigger = true;
        return knob;
    }

    private static void Border(Vector3 position, Vector2 size)
    {
        var border = new GameObject("border") { tag = "boader" };
        border.transform.position = position;
        border.AddComponent<BoxCollider2D>().size = size;
    }

    private static void Serialize(object script, string field, object value)
    {
        // GetField with these flags finds only private instance fields declared on the script's
        // own class, not in a base class. An unknown name gives null, and SetValue then throws
        // NullReferenceException; a value of the wrong type throws ArgumentException.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }
}
