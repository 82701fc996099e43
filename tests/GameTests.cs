/*
 * Exercises the game through the stub engine: each test builds the Main scene with
 * MainScene.Start, feeds key presses and axis values to Input, advances time with Engine.Run or
 * Engine.Frame, and then checks menus, poses, scores and printed output. The helpers build on one
 * another: Play starts a game, Press and Walk turn input into frames, Deliver chains Walk and
 * Press into a whole pickup-and-place, and Output captures what the stubs print to the console.
 * Because Start rebuilds the scene, the static accessors read the current objects on each use
 * rather than caching them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the scene "Main" as the start does and drives it through input, buttons and frames.
/// </summary>
public class GameTests
{
    /// <summary>
    /// These are read afresh on every use: Escape rebuilds the scene, so a cached reference would
    /// point at the old objects (the Escape test checks that Game changes).
    /// </summary>
    static PlayerMotion Porter => PlayerMotion.instance;
    static GameManager Game => MainScene.gameManager;
    /// <summary>
    /// Single throws unless exactly one of the three menus is open, so every use of OpenMenu also
    /// asserts that no two menus are open at once.
    /// </summary>
    static Menu OpenMenu => new[] { MenuManager.instance.startMenu, Game.gameMenu, Game.scoreMenu }.Single(m => m.IsOpen);
    static Animator PorterAnimator => WalkSystem.instance.GetComponent<Animator>();

    /// <summary>
    /// The 1.5 seconds cover the fade: the Play test shows the fade still on after 1 second and the
    /// cameras switched and the HUD open by 1.2 seconds.
    /// </summary>
    static void Play(bool editor = false)
    {
        MainScene.Start(editor);
        MainScene.Click("Play");
        Engine.Run(1.5f);
    }

    /// <summary>
    /// The key is registered before the frames run, so it is seen by the first frame; the remaining
    /// time lets the response play out, 0.1 seconds by default.
    /// </summary>
    static void Press(KeyCode key, float seconds = 0.1f)
    {
        Input.PressKey(key);
        Engine.Run(seconds);
    }

    /// <summary>Holds Vertical (along z) or Horizontal (along x) until the porter gets there.</summary>
    static void Walk(float to, string axis = "Vertical")
    {
        // With a non-Vertical axis name the helper tracks x instead of z.
        Func<float> at = () => axis == "Vertical" ? Porter.transform.position.z : Porter.transform.position.x;
        // Example: the porter at z 0 and to = 3 give direction 1, and the loop runs while 3 - z
        // stays positive; if the porter already stands at the target, direction is 0 and the loop
        // runs no frame.
        float direction = Math.Sign(to - at());
        Input.SetAxis(axis, direction);
        // The 3000-frame cap ends the walk even if the porter never reaches the target, so a stuck
        // porter makes the test's later checks fail instead of making it hang.
        for (int frame = 0; frame < 3000 && (to - at()) * direction > 0; frame++)
            Engine.Frame();
        // The axis is released and 0.2 seconds pass so the porter settles before the caller checks
        // anything.
        Input.SetAxis(axis, 0);
        Engine.Run(0.2f);
    }

    /// <summary>Takes object i (china, greek, column) from its pickup to its destination.</summary>
    static void Deliver(int i)
    {
        // Object i has its pickup at z 3 + 10i and its destination at z 8 + 10i; for i = 1 that is
        // 13 and 18, and the test on full hands checks the second load resting at z 13.
        Walk(3 + 10 * i);
        Press(KeyCode.E, 1);
        Walk(8 + 10 * i);
        Press(KeyCode.E, 1);
    }

    /// <summary>
    /// The stubs report sounds, quitting and opened addresses by printing them, so the writer is
    /// swapped for a StringWriter and put back after the action.
    /// </summary>
    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        action();
        Console.SetOut(console);
        return output.ToString();
    }

    [Fact]
    public void GameOpensOnTheStartMenuAlone()
    {
        MainScene.Start(false);
        Assert.Same(MenuManager.instance.startMenu, OpenMenu);
    }

    /// <summary>
    /// After 1 second the fade is still up and the menu camera still renders; after 0.2 seconds
    /// more the cameras have switched and interaction is allowed.
    /// </summary>
    [Fact]
    public void PlayFadesThenSwitchesCamerasAndOpensTheHud()
    {
        MainScene.Start(false);
        MainScene.Click("Play");
        Engine.Run(1);
        Assert.True(MenuManager.instance.fadeAnimator.GetBool("Fade"));
        Assert.True(Game.menuCamera.enabled);
        Engine.Run(0.2f);
        Assert.False(MenuManager.instance.fadeAnimator.GetBool("Fade"));
        Assert.False(Game.menuCamera.enabled);
        Assert.True(Game.mainCamera.enabled);
        Assert.True(GameManager.allowInteraction);
        Assert.Same(Game.gameMenu, OpenMenu);
    }

    [Fact]
    public void SecondPlayDuringTheFadeIsIgnored()
    {
        // Editor mode is needed because U ends the game only as in the editor.
        MainScene.Start(true);
        MainScene.Click("Play");
        Engine.Run(1);
        // Click must report true for the second press, so the button exists; the later U press
        // ending in the score menu alone shows that the game went on as one game.
        Assert.True(MainScene.Click("Play"));
        Engine.Run(0.2f);
        Press(KeyCode.U, 1.5f);
        Assert.Same(Game.scoreMenu, OpenMenu);
    }

    [Fact]
    public void CursorIsLockedAndHiddenOnlyInAGame()
    {
        Play();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Press(KeyCode.Escape);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void PorterWalksTurnsAndLooksWithinLimitsOnlyInAGame()
    {
        // Before Play, holding Vertical for a second leaves the porter exactly at the origin.
        MainScene.Start(false);
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        Assert.Equal(Vector3.zero, Porter.transform.position);
        Input.SetAxis("Vertical", 0);
        MainScene.Click("Play");
        Engine.Run(1.5f);
        Input.SetAxis("Vertical", 1);
        Engine.Run(0.5f);
        Input.SetAxis("Vertical", 0);
        Assert.InRange(Porter.transform.position.z, 1.1f, 1.3f);
        Input.SetAxis("Mouse X", 1);
        Engine.Run(0.5f);
        Input.SetAxis("Mouse X", 0);
        Input.SetAxis("Mouse Y", 1);
        Engine.Run(1);
        // Quaternion.Angle is unsigned, so these checks fix only the size of the turn and of the
        // camera target's pitch, not their direction.
        Assert.Equal(60, Quaternion.Angle(Quaternion.identity, Porter.transform.rotation), 0);
        Assert.Equal(30, Quaternion.Angle(Quaternion.identity, Porter.camTarget.localRotation), 0);
        Input.SetAxis("Mouse Y", -1);
        Engine.Run(2);
        Assert.Equal(25, Quaternion.Angle(Quaternion.identity, Porter.camTarget.localRotation), 0);
        Assert.True(Vector3.Distance(Porter.camTarget.position, Game.mainCamera.transform.position) < 0.1f);
    }

    [Fact]
    public void CameraSnapsToItsTargetOutsidePlayMode()
    {
        MainScene.Start(false);
        Application.isPlaying = false;
        // With isPlaying cleared, one frame is enough for the camera to sit exactly on its target.
        Engine.Frame();
        Assert.Equal(Porter.camTarget.position, Game.mainCamera.transform.position);
    }

    [Fact]
    public void PickingUpSlidesTheObjectToTheLoadAndSwapsArrows()
    {
        Play();
        // z 3 is the first pickup; the porter does not carry anything until E is pressed there.
        Walk(3);
        Assert.False(Porter.carrying);
        Press(KeyCode.E, 1);
        Assert.True(Porter.carrying);
        Assert.True(Vector3.Distance(Porter.load.position, MainScene.loads[0].position) < 0.01f);
        Assert.False(MainScene.pickups[0].objectToHide.activeSelf);
        Assert.True(Game.china.objectToHide.activeSelf);
    }

    [Fact]
    public void FullHandsTakeNothingMoreAndCarryingBumpsLeavePotsWhole()
    {
        Play();
        Walk(3);
        Press(KeyCode.E, 1);
        // Walking on to z 13 with the china in hand passes the first pot and reaches the second
        // pickup; the pot survives, and the second load stays at its rest position with its arrow
        // still shown.
        Walk(13);
        Engine.Run(1);
        // The implicit bool of Object is false once a pot is destroyed, so this checks that the
        // pot still exists.
        Assert.True(MainScene.pots[0]);
        Assert.Same(MainScene.loads[1], MainScene.pickups[1].objectToPick);
        Assert.Equal(new Vector3(0, 0.4f, 13), MainScene.loads[1].position);
        Assert.True(MainScene.pickups[1].objectToHide.activeSelf);
    }

    [Fact]
    public void LoadSwaysThePorterAndPinsTheHandsAndStepsSound()
    {
        Play();
        Walk(3);
        // Only 0.25 seconds pass after E, so the left-hand IK weight is caught partway through its
        // blend.
        Press(KeyCode.E, 0.25f);
        Assert.InRange(PorterAnimator.GetIKPositionWeight(AvatarIKGoal.LeftHand), 0.1f, 0.9f);
        Vector3 before = Porter.transform.position;
        float drift = 0;
        // The porter stands still for 180 frames; any movement beyond 0.1 comes from the load
        // swaying it.
        for (int frame = 0; frame < 180; frame++)
        {
            Engine.Frame();
            drift = Math.Max(drift, Vector3.Distance(before, Porter.transform.position));
        }
        Assert.True(drift > 0.1f);
        Assert.Equal(1, PorterAnimator.GetIKPositionWeight(AvatarIKGoal.RightHand));
        Transform grip = WalkSystem.instance.GetComponent<GrabSystem>().objRightHand;
        Assert.True(Vector3.Distance(grip.position, PorterAnimator.GetIKPosition(AvatarIKGoal.RightHand)) < 0.01f);
        Assert.Contains("sound Step", Output(() => Walk(5)));
    }

    [Fact]
    public void DeliveringPlacesTheObjectAndCountsUpTo1000()
    {
        Play();
        Deliver(0);
        // The extra 2 seconds let the score count up to its final 1000 and clear the minus label.
        Engine.Run(2);
        Assert.True(Game.china.isPlaced);
        Assert.True(Vector3.Distance(Game.china.place.position, MainScene.loads[0].position) < 0.01f);
        Assert.False(Game.china.objectToHide.activeSelf);
        Assert.Equal("1000", ScoreManager.instance.scoreText.text);
        Assert.Equal("", ScoreManager.instance.minusText.text);
    }

    [Fact]
    public void DestinationDoesNothingBeforeItsObjectIsPickedUp()
    {
        Play();
        // The porter sidesteps, walks to the china's destination at z 8 and back to x 0, all
        // without picking anything up, so E there must place nothing and score nothing.
        Walk(1.5f, "Horizontal");
        Walk(8);
        Walk(0, "Horizontal");
        Press(KeyCode.E, 1);
        Assert.False(Game.china.isPlaced);
        Assert.Equal(0, ScoreManager.instance.score);
    }

    [Fact]
    public void FastBumpBreaksAPotIntoDebrisOfItsOwnMaterial()
    {
        Play();
        BreakableObject pot = MainScene.pots[0];
        // Slot 1 of the pot's materials is the one chosen from possibleMaterials; each shard must
        // reuse that same instance.
        Material chosen = pot.GetComponent<Renderer>().sharedMaterials[1];
        Assert.Contains(chosen, pot.possibleMaterials);
        string output = Output(() => Walk(6));
        // Walking to z 6 without a load bumps the first pot fast enough to break it, which Destroy
        // and the implicit bool report as false.
        Assert.False(pot);
        Renderer[] shards = UnityEngine.Object.FindObjectsOfType<Renderer>().Where(r => r.name == "Shard").ToArray();
        Assert.Equal(3, shards.Length);
        Assert.All(shards, shard => Assert.Same(chosen, shard.sharedMaterials[1]));
        Assert.Contains("sound Crash", output);
        Assert.Equal("-250", ScoreManager.instance.minusText.text);
        Assert.True(ScoreManager.instance.minusText.GetComponent<CanvasGroup>().alpha > 0);
        // A delivery while the break still counts down: the label ends on the sum.
        ScoreManager.instance.Add(1000);
        // The -250 break penalty is still counting down when 1000 is added, so the label must end
        // on 1000 - 250 = 750.
        Engine.Run(3);
        Assert.Equal("750", ScoreManager.instance.scoreText.text);
    }

    [Fact]
    public void DeliveringAllThreeEndsTheGameAndKeepsTheBestScore()
    {
        // Deleting the saved preferences file starts the test with no best score from earlier
        // runs.
        File.Delete("PlayerPrefs.txt");
        Play();
        for (int i = 0; i < 3; i++)
            Deliver(i);
        Assert.Same(Game.scoreMenu, OpenMenu);
        Assert.Equal("3000", Game.scoreText.text);
        Assert.Equal("3000", Game.bestScoreText.text);
        Assert.True(MainScene.Click("Restart"));
        Engine.Run(0.1f);
        Assert.Same(MenuManager.instance.startMenu, OpenMenu);
        Assert.Equal(3000, Game.bestScore);
        // A fresh Start reloads the best score, so 3000 must survive the rebuild.
        MainScene.Start(false);
        Assert.Equal(3000, Game.bestScore);
    }

    [Fact]
    public void FirstGameSetsTheBestScoreAndALowerOneNeverReplacesIt()
    {
        File.Delete("PlayerPrefs.txt");
        // The first game scores -250 and becomes the best though negative, the second scores 0 and
        // replaces it, and the third scores -250 again and leaves 0 in place.
        foreach ((bool bump, string best) in new[] { (true, "-250"), (false, "0"), (true, "0") })
        {
            Play(true);
            if (bump)
                Walk(6);
            Press(KeyCode.U);
            Assert.Equal(best, Game.bestScoreText.text);
        }
    }

    [Fact]
    public void EscapeRestartsInAGameAndQuitsInAMenu()
    {
        Play();
        GameManager first = Game;
        // Escape during a game rebuilds the scene back to the start menu; a second Escape from the
        // menu quits, which clears Application.isPlaying.
        Press(KeyCode.Escape);
        Assert.NotSame(first, Game);
        Assert.Same(MenuManager.instance.startMenu, OpenMenu);
        Assert.True(Application.isPlaying);
        Press(KeyCode.Escape);
        Assert.False(Application.isPlaying);
    }

    [Fact]
    public void WalkingStepsTheFeetAndPlaysFootsteps()
    {
        Play();
        Vector3 left = WalkSystem.instance.leftFoot.position;
        Input.SetAxis("Vertical", 1);
        Assert.Contains("sound Step", Output(() => Engine.Run(0.8f)));
        Assert.True(WalkSystem.instance.leftFoot.position.z > left.z + 0.5f);
        Assert.True(PorterAnimator.GetFloat("Speed") > 1);
        Assert.True(PorterAnimator.GetFloat("ForwardSpeed") > 1);
        Assert.InRange(PorterAnimator.GetFloat("LateralSpeed"), -0.1f, 0.1f);
    }

    [Fact]
    public void VillagerGesturesNeverRepeatTheLastOne()
    {
        MainScene.Start(false);
        var gestures = new List<string>();
        // 18,000 frames are run, and state is cleared after each one, so every non-null value
        // recorded is a new gesture.
        for (int frame = 0; frame < 60 * 300; frame++)
        {
            Engine.Frame();
            if (MainScene.villager.state != null)
                gestures.Add(MainScene.villager.state);
            MainScene.villager.state = null;
        }
        Assert.InRange(gestures.Count, 15, 60);
        Assert.All(gestures.Zip(gestures.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
    }

    [Fact]
    public void ArrowsFaceThePorterAndBob()
    {
        Play();
        Transform arrow = MainScene.pickups[1].objectToHide.transform;
        // The second pickup's arrow stands ahead of the porter at z 13 and must point back along
        // -z towards him.
        Assert.True(Vector3.Distance(new Vector3(0, 0, -1), arrow.forward) < 0.01f);
        float height = arrow.GetChild(0).localPosition.y;
        Engine.Run(0.5f);
        Assert.NotEqual(height, arrow.GetChild(0).localPosition.y);
        Assert.InRange(arrow.GetChild(0).localPosition.y, 0, 0.5f);
    }

    [Fact]
    public void LinkButtonsOpenTheirAddresses()
    {
        MainScene.Start(false);
        string output = Output(() => Assert.True(MainScene.Click("MoreGames") && MainScene.Click("Twitter")));
        // Each button prints one "open" line through the stubbed OpenURL; the two distinct lines
        // show that the buttons open different addresses.
        Assert.Equal(2, output.Split('\n').Distinct().Count(line => line.StartsWith("open http")));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UEndsTheGameOnlyAsInTheEditor(bool editor)
    {
        Play(editor);
        Press(KeyCode.U);
        // Outside editor mode U must neither place the three objects nor open the score menu.
        Assert.Equal(editor, Game.china.isPlaced && Game.greek.isPlaced && Game.column.isPlaced);
        Assert.Equal(editor, Game.scoreMenu.IsOpen);
    }
}
