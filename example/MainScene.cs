/*
 * Builds the scene "Main" in code and starts it in the engine. Start registers Build with
 * SceneManager, and Engine.Play then calls Build. Build creates the ground, two cameras, the menu
 * and game managers, three menus and the porter. It also makes three pickup spots, each paired
 * with a destination spot, two breakable pots sharing one debris prefab, and a villager. Build
 * fills the static fields, which Program reads to show the game's state, and the buttons map,
 * through which Click calls a handler only while its menu is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scene "Main", built in code from the game's scripts, as the Unity editor would have saved it.
/// The porter starts at the origin facing +z; the spots lie ahead of it along z.
/// </summary>
public static class MainScene
{
    public static GameManager gameManager;
    /// <summary>
    /// Index-aligned with loads: loads[i] is the objectToPick of pickups[i], and Program relies on
    /// this pairing to name what the porter carries.
    /// </summary>
    public static TakePlace[] pickups;
    public static Transform[] loads;
    public static BreakableObject[] pots;
    public static Animator villager;
    /// <summary>Each button: the menu it sits on and what it calls.</summary>
    public static Dictionary<string, (Menu menu, Action press)> buttons;

    /// <summary>Starts the game on this scene, as the Unity player would.</summary>
    public static void Start(bool editor)
    {
        Application.isEditor = editor;
        LayerMask.names = new[] { "Default", "Ground" };
        SceneManager.AddScene("Main", Build);
        Engine.Play("Main");
        // Runs one frame so that each live behaviour's Start and first Update have happened before
        // the first command is read.
        Engine.Frame();
    }

    /// <summary>Presses a button of the menu on screen; false when it is not there.</summary>
    public static bool Click(string name)
    {
        // An unknown name and a button on a closed menu both give false without calling anything.
        if (!buttons.TryGetValue(name, out var button) || !button.menu.IsOpen)
            return false;
        button.press();
        return true;
    }

    static void Build()
    {
        // Centred half a unit down with a height of 1, so the ground's top face is at y = 0, where
        // the porter, spots and feet stand.
        GameObject ground = Make("Ground", null, 0, -0.5f, 0);
        Box(ground, new Vector3(100, 1, 100), false);
        ground.layer = LayerMask.NameToLayer("Ground");

        Camera menuCamera = Make("MenuCamera", null, 0, 5, -10).AddComponent<Camera>();
        // The gameplay camera starts disabled, so the menu camera is the one in use at start; Show
        // reports whichever of the two is enabled.
        GameObject mainCamera = Make("MainCamera", null, 0, 3, -6);
        mainCamera.AddComponent<Camera>().enabled = false;
        SmoothFollow follow = mainCamera.AddComponent<SmoothFollow>();

        var menuManager = Make("MenuManager", null, 0, 0, 0).AddComponent<MenuManager>();
        menuManager.fadeAnimator = Make("Fade", null, 0, 0, 0).AddComponent<Animator>();
        gameManager = Make("GameManager", null, 0, 0, 0).AddComponent<GameManager>();
        gameManager.menuCamera = menuCamera;
        gameManager.mainCamera = mainCamera.GetComponent<Camera>();

        GameObject startMenu = MenuObject("StartMenu");
        menuManager.startMenu = startMenu.AddComponent<Menu>();

        GameObject gameMenu = MenuObject("GameMenu");
        ScoreManager score = gameMenu.AddComponent<ScoreManager>();
        score.scoreText = Make("ScoreText", gameMenu.transform, 0, 0, 0).AddComponent<Text>();
        // MinusText gets a RectTransform and starts at alpha 0, so the minus popup is invisible
        // until something raises its alpha.
        GameObject minus = Make("MinusText", gameMenu.transform, 0, 0, 0, true);
        score.minusText = minus.AddComponent<Text>();
        minus.AddComponent<CanvasGroup>().alpha = 0f;
        gameManager.gameMenu = gameMenu.AddComponent<Menu>();

        GameObject scoreMenu = MenuObject("ScoreMenu");
        gameManager.scoreText = Make("Score", scoreMenu.transform, 0, 0, 0).AddComponent<Text>();
        gameManager.bestScoreText = Make("BestScore", scoreMenu.transform, 0, 0, 0).AddComponent<Text>();
        gameManager.scoreMenu = scoreMenu.AddComponent<Menu>();

        // Each handler is bound here to an existing instance, so both managers must be built
        // before this map.
        buttons = new Dictionary<string, (Menu, Action)>
        {
            ["Play"] = (menuManager.startMenu, gameManager.StartGame),
            ["MoreGames"] = (menuManager.startMenu, menuManager.MoreGames),
            ["Twitter"] = (menuManager.startMenu, menuManager.Twitter),
            ["Restart"] = (gameManager.scoreMenu, gameManager.Restart),
        };

        // The camera follows the porter's CamTarget, a child 2 up and 3 behind it.
        follow.target = Porter();

        loads = new Transform[3];
        pickups = new TakePlace[3];
        TakePlace[] destinations = new TakePlace[3];
        string[] names = { "China", "Greek", "Column" };
        for (int i = 0; i < 3; i++)
        {
            // Pairs sit 10 apart along z: pickups are at z 3, 13 and 23, and their destinations 5
            // further at 8, 18 and 28.
            float z = 3 + 10 * i;
            destinations[i] = Spot(names[i] + "Destination", z + 5, false);
            destinations[i].place = Make("Place", destinations[i].transform, 0, 0.8f, 0).transform;
            // The destination's arrow starts hidden; the pickup's objectToActivate points at that
            // same arrow.
            destinations[i].objectToHide.SetActive(false);

            pickups[i] = Spot(names[i] + "Pickup", z, true);
            loads[i] = Make(names[i] == "Column" ? "Column" : names[i] + "Vase", null, 0, 0.4f, z).transform;
            pickups[i].objectToPick = loads[i];
            pickups[i].placeToActive = destinations[i];
            pickups[i].objectToActivate = destinations[i].objectToHide;
        }
        // Only the Greek pair sets autoPick and autoRelease.
        pickups[1].autoPick = true;
        destinations[1].autoRelease = true;
        gameManager.china = destinations[0];
        gameManager.greek = destinations[1];
        gameManager.column = destinations[2];

        Transform debris = Debris();
        // The pots at z 5.5 and 15.5 lie between the first two pickups (3, 13) and their
        // destinations (8, 18), on the porter's way; both break into the same debris prefab.
        pots = new[] { Pot("PotA", 5.5f, debris), Pot("PotB", 15.5f, debris) };

        GameObject villagerObject = Make("Villager", null, 3, 0, 10);
        villager = villagerObject.AddComponent<Animator>();
        villagerObject.AddComponent<Gestures>().animations = Assets<AnimationClip>("Wave", "Point", "Shrug");
    }

    /// <summary>Builds the porter and returns its camera target.</summary>
    static Transform Porter()
    {
        GameObject porter = Make("Porter", null, 0, 0, 0);
        porter.AddComponent<Rigidbody>();
        // The box is 2 high and centred on the porter at y 0, so it spans -1..1 and already
        // overlaps the ground box (-1..0) in the first physics step.
        Box(porter, new Vector3(0.8f, 2, 0.8f), false);
        PlayerMotion motion = porter.AddComponent<PlayerMotion>();
        motion.motionSpeed = 1.2f;
        motion.loadInfluence = 0.5f;
        motion.loadVariation = 0.5f;
        // The load anchor sits 1.2 up and 0.6 ahead; the grips made below are its children, so the
        // hands follow the load.
        motion.load = Make("Load", porter.transform, 0, 1.2f, 0.6f).transform;
        motion.camTarget = Make("CamTarget", porter.transform, 0, 2, -3).transform;

        GameObject model = Make("Model", porter.transform, 0, 0, 0);
        model.AddComponent<Animator>();
        model.AddComponent<AudioSource>();
        WalkSystem walk = model.AddComponent<WalkSystem>();
        walk.footClips = Assets<AudioClip>("Step1", "Step2", "Step3");
        walk.root = porter.transform;
        walk.speedFeetInfluence = 0.3f;
        // The foot targets hang under FeetRef, 0.15 to either side and 0.04 up, while the feet
        // themselves, made by Foot, are root objects and so do not move with the porter's
        // transform.
        walk.feetRef = Make("FeetRef", model.transform, 0, 0, 0).transform;
        walk.objLeftFoot = Make("LeftFootTarget", walk.feetRef, -0.15f, 0.04f, 0).transform;
        walk.objRightFoot = Make("RightFootTarget", walk.feetRef, 0.15f, 0.04f, 0).transform;
        walk.leftFoot = Foot("LeftFoot", -0.15f);
        walk.rightFoot = Foot("RightFoot", 0.15f);

        GrabSystem grab = model.AddComponent<GrabSystem>();
        grab.objLeftHand = Make("LeftGrip", motion.load, -0.25f, 0, 0).transform;
        grab.objRightHand = Make("RightGrip", motion.load, 0.25f, 0, 0).transform;
        return motion.camTarget;
    }

    static Transform Foot(string name, float x)
    {
        GameObject foot = Make(name, null, x, 0.04f, 0);
        foot.AddComponent<PlayFeet>();
        // A trigger box 0.1 high at y 0.04: its centre is 0.54 above the ground's centre, less
        // than the half-sum of heights, (0.1 + 1) / 2 = 0.55, so each foot overlaps the ground.
        Box(foot, new Vector3(0.1f, 0.1f, 0.2f), true);
        return foot.transform;
    }

    /// <summary>A trigger spot with its arrow above it.</summary>
    static TakePlace Spot(string name, float z, bool pickup)
    {
        GameObject spot = Make(name, null, 0, 0, z);
        // A 2×2×2 trigger around the spot; the arrow is a separate root 2.5 above, not a child,
        // and its Tip child is what Show measures for height.
        Box(spot, new Vector3(2, 2, 2), true);
        TakePlace place = spot.AddComponent<TakePlace>();
        GameObject arrow = Make(name + "Arrow", null, 0, 2.5f, z);
        arrow.AddComponent<IndicArrow>().distanceMove = 0.5f;
        Make("Tip", arrow.transform, 0, 0, 0);
        place.objectToHide = arrow;
        return place;
    }

    static BreakableObject Pot(string name, float z, Transform debris)
    {
        GameObject pot = Make(name, null, 0, 0.3f, z);
        pot.AddComponent<Rigidbody>();
        Box(pot, new Vector3(0.5f, 0.6f, 0.5f), false);
        // Two material slots; the personalizationMatIndex of 1 below refers to the second one,
        // PotGlaze.
        pot.AddComponent<Renderer>().sharedMaterials = Assets<Material>("Clay", "PotGlaze");
        BreakableObject breakable = pot.AddComponent<BreakableObject>();
        breakable.possibleMaterials = Assets<Material>("Blue", "Red", "Green");
        breakable.personalizationMatIndex = 1;
        breakable.randomizeRotation = true;
        breakable.randomizeScale = true;
        breakable.breakPrefab = debris;
        return breakable;
    }

    /// <summary>The prefab a pot turns into: three shards and a break sound.</summary>
    static Transform Debris()
    {
        GameObject root = Make("PotDebris", null, 0, 0, 0);
        root.AddComponent<AudioSource>();
        DebrisPersonalization personalization = root.AddComponent<DebrisPersonalization>();
        personalization.breakClip = Assets<AudioClip>("Crash1", "Crash2");
        personalization.personalizationMatIndex = 1;
        personalization.debrisRenderer = new Renderer[3];
        for (int i = 0; i < 3; i++)
        {
            // Three shards at x -0.1, 0 and 0.1, each with ShardGlaze in slot 1, matching the
            // personalizationMatIndex of 1 set on the root.
            GameObject shard = Make("Shard", root.transform, 0.1f * (i - 1), 0, 0);
            shard.AddComponent<Rigidbody>();
            Renderer renderer = personalization.debrisRenderer[i] = shard.AddComponent<Renderer>();
            renderer.sharedMaterials = Assets<Material>("Clay", "ShardGlaze");
        }
        // Taken out of the scene before Load wakes the roots, so the debris itself gets no Awake,
        // messages or collisions; each pot's breakPrefab points at this removed hierarchy.
        Engine.Prefab(root);
        return root.transform;
    }

    static GameObject MenuObject(string name)
    {
        GameObject menu = Make(name, null, 0, 0, 0, true);
        menu.AddComponent<CanvasGroup>();
        menu.AddComponent<Animator>();
        return menu;
    }

    static GameObject Make(string name, Transform parent, float x, float y, float z, bool rect = false)
    {
        var g = new GameObject(name);
        if (rect)
            g.AddComponent<RectTransform>();
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static void Box(GameObject g, Vector3 size, bool trigger)
    {
        Collider box = g.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = trigger;
    }

    /// <summary>Blank placeholder assets with these names.</summary>
    static T[] Assets<T>(params string[] names) => names.Select(n => (T)Activator.CreateInstance(typeof(T), n)).ToArray();
}
