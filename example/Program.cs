/*
 * Sets the invariant culture so numbers parse and print with a dot, then starts the scene in
 * editor mode when --editor is given. It reads commands line by line until input ends or the game
 * stops playing. key, axis, click and wait feed Input, the scene's buttons and Engine.Run; show
 * prints a snapshot through Show, and anything malformed prints the usage line.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start: does the engine's part for the scene "Main" and runs it from typed commands.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
MainScene.Start(args.Contains("--editor"));
const string usage = "commands: key Escape|E|U, axis NAME VALUE, click NAME, wait SECONDS, show";
Console.WriteLine(usage);
string line;
while (Application.isPlaying && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.FirstOrDefault();
    // Enum.TryParse also accepts numbers such as 999, so IsDefined keeps only named keys.
    if (command == "key" && words.Length == 2 && Enum.TryParse(words[1], out KeyCode key) && Enum.IsDefined(key))
        Input.PressKey(key);
    else if (command == "axis" && words.Length >= 3 && float.TryParse(words[^1], NumberStyles.Float, null, out float value))
        Input.SetAxis(string.Join(" ", words[1..^1]), value);
    else if (command == "click" && words.Length == 2)
    {
        if (!MainScene.Click(words[1]))
            Console.WriteLine($"no button {words[1]} on screen");
    }
    else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, null, out float seconds))
        Engine.Run(seconds);
    else if (command == "show")
        Show();
    else
        Console.WriteLine(usage);
}

// What a player would see, a line each.
static void Show()
{
    GameManager game = MainScene.gameManager;
    Menu[] menus = { MenuManager.instance.startMenu, game.gameMenu, game.scoreMenu };
    // The first open menu of the three is named, or "none" if none is open.
    Console.WriteLine($"menu: {menus.FirstOrDefault(m => m.IsOpen)?.name ?? "none"}; fade: {(MenuManager.instance.fadeAnimator.GetBool("Fade") ? "dark" : "clear")}");
    Camera camera = game.mainCamera.enabled ? game.mainCamera : game.menuCamera;
    Console.WriteLine($"camera: {camera.name} at {camera.transform.position}");
    Console.WriteLine($"cursor: {Cursor.lockState}, {(Cursor.visible ? "visible" : "hidden")}");
    ScoreManager score = ScoreManager.instance;
    Console.WriteLine($"HUD score: {score.scoreText.text}; minus popup: \"{score.minusText.text}\" alpha {score.minusText.GetComponent<CanvasGroup>().alpha:0.00}");
    Console.WriteLine($"score menu: Score \"{game.scoreText.text}\" BestScore \"{game.bestScoreText.text}\"");
    PlayerMotion porter = PlayerMotion.instance;
    // The carried load is found as the pickup whose objectToPick has been cleared while its
    // destination is not yet placed, and it is looked up in loads by that same index.
    Console.WriteLine($"porter: at {porter.transform.position} heading {Heading(porter.transform):0}; carrying: {(porter.carrying ? MainScene.loads[Array.FindIndex(MainScene.pickups, p => p.objectToPick == null && !p.placeToActive.isPlaced)].name : "nothing")}");
    foreach (Transform load in MainScene.loads)
        Console.WriteLine($"{load.name} at {load.position}");
    foreach (TakePlace spot in MainScene.pickups.Concat(new[] { game.china, game.greek, game.column }))
    {
        Transform arrow = spot.objectToHide.transform;
        // The height shown is the local y of the arrow's first child, the Tip.
        string shown = spot.objectToHide.activeSelf ? $"shown heading {Heading(arrow):0} height {arrow.GetChild(0).localPosition.y:0.00}" : "hidden";
        Console.WriteLine($"spot {spot.name}: {(spot.isPlaced ? "placed" : "not placed")}; arrow {shown}");
    }
    foreach (BreakableObject pot in MainScene.pots)
        Console.WriteLine(pot ? $"pot {pot.name}: intact, material {pot.GetComponent<Renderer>().sharedMaterials[pot.personalizationMatIndex].name}" : "pot: broken");
    foreach (Renderer shard in UnityEngine.Object.FindObjectsOfType<Renderer>().Where(r => r.name == "Shard"))
        Console.WriteLine($"debris {shard.name} at {shard.transform.position} material {shard.sharedMaterials[1].name}");
    WalkSystem walk = WalkSystem.instance;
    Console.WriteLine($"feet: left {walk.leftFoot.position} right {walk.rightFoot.position}");
    Animator animator = walk.GetComponent<Animator>();
    Console.WriteLine(string.Join(" ", new[] { "Speed", "ForwardSpeed", "LateralSpeed", "Leaning" }.Select(p => $"{p} {animator.GetFloat(p):0.00}")));
    Console.WriteLine($"hands IK weight: {animator.GetIKPositionWeight(AvatarIKGoal.LeftHand):0.00}");
    Console.WriteLine($"villager gesture: {MainScene.villager.state ?? "none"}");
}

// Compass heading in whole degrees, measured from +z toward +x: forward (0,0,1) gives 0, (1,0,0)
// gives 90, and (-1,0,0) gives -90 + 360 = 270.
static double Heading(Transform t) => (Math.Round(Math.Atan2(t.forward.x, t.forward.z) * 180 / Math.PI) + 360) % 360;
