/*
 * Runs the game end to end by feeding newline-separated command scripts (scene, wait, axis, press,
 * click, type, show) into Program.Run and checking the text it prints. xUnit builds a new instance
 * of the class for each test, so every test gets its own Program and its own temporary directory
 * as Application.persistentDataPath; Dispose deletes that directory. Several Run calls in one test
 * continue the same game, and each call returns only its own output. Parallel runs are disabled
 * because the tests share static state: Console.Out, Application fields, Time.timeScale and
 * SaveData.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using DrasaZoSystem;
using UnityEngine;
using ValsaRo.ForwardDungeon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game through the start's command runner, one job a test, then the rules they rest on.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Each movement macro taps one axis for 0.05 s, releases it, then waits 2 s so the slide the
    /// tap started can finish before the next step. Left, Up and Down differ only in axis and sign.
    /// </summary>
    const string Right = "axis Horizontal 1\nwait 0.05\naxis Horizontal 0\nwait 2";
    const string Left = "axis Horizontal -1\nwait 0.05\naxis Horizontal 0\nwait 2";
    const string Up = "axis Vertical 1\nwait 0.05\naxis Vertical 0\nwait 2";
    const string Down = "axis Vertical -1\nwait 0.05\naxis Vertical 0\nwait 2";
    /// <summary>
    /// Opens scene 1, creates the profile Ana in slot 0 and ends in the dungeon. Menu stops once
    /// scene 1 is reached.
    /// </summary>
    const string Dungeon = "scene 1\nwait 0.1\nclick OnClick_NewGame 0\ntype Ana\nclick OnClick_CreateProfil\nwait 0.1";
    const string Menu = "scene 1\nwait 0.1";

    readonly Program game = new Program();
    readonly string data = Directory.CreateTempSubdirectory().FullName;

    public GameTests()
    {
        // Must be set before any Run so that saves land under the temporary root, which Dispose
        // removes recursively.
        Application.persistentDataPath = data;
    }

    public void Dispose()
    {
        Directory.Delete(data, true);
    }

    /// <summary>
    /// Joining with newlines lets macro constants that already hold newlines splice into one
    /// script. Console.SetOut swaps the writer on every call, so the returned text covers only this
    /// call, while game state carries over on the same Program.
    /// </summary>
    string Run(params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        game.Run(new StringReader(string.Join("\n", commands)));
        return output.ToString();
    }

    // Main menu and profiles

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void ColdStartPassesThroughInit(int scene)
    {
        // Whether the game starts at scene 1 or scene 2, after 0.1 s it reports scene 1 with
        // LLSystem.isInit set.
        Assert.Contains("scene 1", Run("scene " + scene, "wait 0.1", "show"));
        Assert.True(LLSystem.isInit);
    }

    [Fact]
    public void VersionIsTheGamesWithAlphaForLeadingZero()
    {
        Assert.Contains("version 0.1.0 alpha", Run(Menu, "show"));
    }

    [Fact]
    public void VersionWithoutLeadingZeroIsNoAlpha()
    {
        Application.version = "1.2.0";
        // Application.version is static and is overwritten here. The expected line has a bare
        // space before the newline, where 0.1.0 gets "alpha".
        Assert.Contains("version 1.2.0 \n", Run(Menu, "show"));
    }

    [Fact]
    public void SlotsShowNameAndLastLaunch()
    {
        var output = Run(Menu, "click OnClick_NewGame 1", "type Ana", "click OnClick_CreateProfil", "wait 0.1",
            "press Pause", "click OnClick_MainMenu", "wait 0.1", "show");
        // The profile went into slot 1, so slots 0 and 2 stay new. Leaving through Pause and
        // MainMenu brings the menu back so the slot list is printed again; the date pattern is
        // yyyy-MM-dd HH:mm.
        Assert.Matches(@"slot 0: new\nslot 1: Ana, \d{4}-\d\d-\d\d \d\d:\d\d\nslot 2: new", output);
    }

    [Fact]
    public void CreateSavesTheNameAndOpensTheDungeon()
    {
        // These Run calls continue one session: the panel opens empty and disabled, typing enables
        // it, and creating loads scene 2 and writes both keys to slot 2.
        Assert.Contains("name panel shown, name \"\", create disabled", Run(Menu, "click OnClick_NewGame 2", "show"));
        Assert.Contains("name panel shown, name \"Ana\", create enabled", Run("type Ana", "show"));
        Assert.Contains("scene 2", Run("click OnClick_CreateProfil", "wait 0.1", "show"));
        Assert.Equal("Ana", SaveData.Load<string>("playerName", 2));
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d$", SaveData.Load<string>("lastLaunch", 2));
    }

    [Fact]
    public void CreateRefusesAnEmptyName()
    {
        // A bare "type" clears the name, so the create click leaves the game in scene 1 and writes
        // nothing to slot 0.
        var output = Run(Menu, "click OnClick_NewGame 0", "type Ana", "type", "click OnClick_CreateProfil", "wait 0.1", "show");
        Assert.Contains("scene 1", output);
        Assert.False(SaveData.CheckExist(0));
    }

    [Fact]
    public void CancelClearsTheNameAndHidesThePanel()
    {
        Assert.Contains("name panel hidden, name \"\"", Run(Menu, "click OnClick_NewGame 0", "type Ana", "click OnClick_CancelCreateProfil", "show"));
    }

    [Fact]
    public void LoadMakesTheSlotCurrentAndOpensTheDungeon()
    {
        // Seeds slot 1 directly. Loading must replace the "then" timestamp and make slot 1
        // current.
        SaveData.Save("Bo", "playerName", 1);
        SaveData.Save("then", "lastLaunch", 1);
        Assert.Contains("scene 2", Run(Menu, "click OnClick_LoadProfil 1", "wait 0.1", "show"));
        Assert.Equal(1, SaveData.currentLoadedSave);
        Assert.NotEqual("then", SaveData.Load<string>("lastLaunch", 1));
    }

    [Fact]
    public void DeleteRemovesTheSlot()
    {
        SaveData.Save("Bo", "playerName", 0);
        SaveData.Save("then", "lastLaunch", 0);
        Assert.Contains("slot 0: Bo, then", Run(Menu, "show"));
        Assert.Contains("slot 0: new", Run("click OnClick_DeleteProfil 0", "show"));
        // Slot data lives in saves/<slot> under the temporary root, so deleting slot 0 removes
        // that folder.
        Assert.False(Directory.Exists(Path.Combine(data, "saves", "0")));
    }

    [Fact]
    public void ExitGameQuitsFromTheMenu()
    {
        var output = Run(Menu, "click OnClick_ExitGame", "show");
        Assert.Contains("the game quit", output);
        // After quitting, show prints no scene line at all.
        Assert.DoesNotContain("scene", output);
    }

    // Dungeon

    [Fact]
    public void SlideStopsOnTheLastTileBeforeAWall()
    {
        // Pushing left from the start leaves the player at the origin. With both axes held, x is
        // 0.08 after 0.02 s (4 units a second), and the slide stops standing at x 4.
        Assert.Contains("player (0.00, 0.00, 0.00) standing", Run(Dungeon, "axis Horizontal -1", "wait 0.1", "axis Horizontal 0", "show"));
        Assert.Contains("player (0.08, 0.00, 0.00) sliding", Run("axis Vertical 1", "axis Horizontal 1", "wait 0.02", "show"));
        Assert.Contains("player (4.00, 0.00, 0.00) standing", Run("wait 0.1", "axis Vertical 0", "axis Horizontal 0", "wait 1.5", "show"));
    }

    [Fact]
    public void ChestsOpenOnceAndRaiseTheirCounter()
    {
        // Up opens the gold chest. Going left then opens the key chest, whose key item first
        // appears at x -1 and is gone once collected, leaving keys x1.
        var output = Run(Dungeon, Up, "show");
        Assert.Contains("gold x1, keys x0", output);
        Assert.Contains("Gold chest open", output);
        output = Run("axis Horizontal -1", "wait 0.5", "show");
        Assert.Contains("Key chest open", output);
        Assert.Contains("Key item at (-1.00, ", output);
        output = Run("wait 2", "axis Horizontal 0", "show");
        Assert.Contains("gold x1, keys x1", output);
        Assert.DoesNotContain(" item at ", output);
    }

    [Fact]
    public void DoorOpensWithAKeyAndSpendsIt()
    {
        // Gets the key (Up, Left), then slides right into the door: it opens but keeps its
        // collider until 0.5 s after release, and the key is spent.
        Assert.Contains("door open, collider on", Run(Dungeon, Up, Left, "axis Horizontal 1", "wait 1", "show"));
        var output = Run("axis Horizontal 0", "wait 0.5", "show");
        Assert.Contains("door open, collider off", output);
        Assert.Contains("keys x0", output);
    }

    [Fact]
    public void DoorWithoutAKeyStaysShut()
    {
        // Without the key the door stays shut, and the slide ends at (4, 0, 4) in front of it.
        var output = Run(Dungeon, Up, Right, "show");
        Assert.Contains("door shut, collider on", output);
        Assert.Contains("player (4.00, 0.00, 4.00) standing", output);
    }

    [Fact]
    public void SwordChestFreezesShowsTheDialogAndGrantsTheSword()
    {
        // Opening the sword chest freezes the player at the origin. The bubble appears after 1 s.
        // Fire1 hides it and lets movement resume, so Right then reaches x 4.
        var output = Run(Dungeon, "axis Vertical -1", "wait 0.1", "axis Horizontal 1", "wait 0.5", "show");
        Assert.Contains("player (0.00, 0.00, 0.00) standing, frozen", output);
        Assert.Contains("sword indicator hidden", output);
        output = Run("axis Vertical 0", "axis Horizontal 0", "wait 1", "show");
        Assert.Contains("bubble shown: This sword is yours now! Press Fire1 while sliding to swing it.", output);
        Assert.Contains("sword indicator shown", output);
        output = Run("press Fire1", Right, "show");
        Assert.Contains("bubble hidden", output);
        Assert.Contains("player (4.00, 0.00, 0.00) standing", output);
    }

    /// <summary>
    /// SwordAndRight takes the sword (Down), dismisses the bubble with Fire1, then slides right.
    /// SwingUp presses Fire1 0.05 s into an upward slide.
    /// </summary>
    const string SwordAndRight = Dungeon + "\n" + Down + "\npress Fire1\n" + Right;
    const string SwingUp = "axis Vertical 1\nwait 0.05\npress Fire1\naxis Vertical 0";

    [Fact]
    public void SwordHitsTakeALifeAndDefeatAtZero()
    {
        // The first swing leaves the enemy at life 1. A second swing, after 1 s more, brings it to
        // 0, and the player ends at (4, 0, 4).
        var output = Run(SwordAndRight, SwingUp, "wait 0.5", "show");
        Assert.Contains("enemy life 1, up", output);
        output = Run("wait 1", SwingUp, "wait 1.5", "show");
        Assert.Contains("enemy life 0, defeated", output);
        Assert.Contains("player (4.00, 0.00, 4.00) standing", output);
    }

    [Fact]
    public void SwordCooldownRefusesASecondPress()
    {
        // A press during cooldown does not restart it: the colour stays grey and the fill goes on
        // from 0.80 to 0.78.
        Assert.Contains("colour grey, fill 0.80", Run(SwordAndRight, SwingUp, "wait 0.2", "show"));
        Assert.Contains("colour grey, fill 0.78", Run("press Fire1", "show"));
    }

    [Fact]
    public void SwordIndicatorFollowsTheSlide()
    {
        Assert.Contains("sword indicator hidden", Run(Dungeon, "show"));
        // Once the sword is taken the indicator shows but stays "off" while standing. It turns
        // "on" only during a slide.
        Assert.Contains("sword indicator shown, colour off, fill 0.00", Run(Down, "press Fire1", "show"));
        Assert.Contains("sword indicator shown, colour on, fill 0.00", Run("axis Horizontal 1", "wait 0.1", "show"));
    }

    [Fact]
    public void EnemyBouncesThePlayerBack()
    {
        // Sliding up into the enemy from (4, 0, 0) sends the player back: z is 0.83 after 0.6 s,
        // and the player is standing at z 0 a second later.
        Assert.Contains("player (4.00, 0.00, 0.83) sliding", Run(Dungeon, Right, "axis Vertical 1", "wait 0.05", "axis Vertical 0", "wait 0.6", "show"));
        Assert.Contains("player (4.00, 0.00, 0.00) standing", Run("wait 1", "show"));
    }

    [Fact]
    public void EnemyBounceWaitsForInputWithTheTestFlag()
    {
        Run(Dungeon, Right);
        // The flag is set on the live Player found in the scene. With it, the bump stops the
        // player at z 2 instead of bouncing, and the next input (Left) moves it from there.
        UnityEngine.Object.FindObjectOfType<ValsaRo.ForwardDungeon.Player>().TEST_canWaitMovementCollisionEnemy = true;
        Assert.Contains("player (4.00, 0.00, 2.00) standing", Run("axis Vertical 1", "wait 0.05", "axis Vertical 0", "wait 0.4", "show"));
        Assert.Contains("player (0.00, 0.00, 2.00) standing", Run(Left, "show"));
    }

    [Fact]
    public void FallWithoutCheckpointReloadsTheDungeon()
    {
        // With no checkpoint, falling into the hole reloads the dungeon. That means a new Player
        // object and the gold chest closed again.
        Assert.Contains("rift hole", Run(Dungeon, Up, "show"));
        var player = UnityEngine.Object.FindObjectOfType<ValsaRo.ForwardDungeon.Player>();
        var output = Run(Down, "show");
        Assert.Contains("player (0.00, 0.00, 0.00) standing", output);
        Assert.Contains("Gold chest closed", output);
        Assert.NotSame(player, UnityEngine.Object.FindObjectOfType<ValsaRo.ForwardDungeon.Player>());
    }

    [Fact]
    public void FallRespawnsAtTheCheckpointWithRiftsRestored()
    {
        // Right then Left passes the checkpoint at x 2. The fall respawns the player there, the
        // rift is restored, and the opened chest stays open.
        var output = Run(Dungeon, Right, Left, Up, Down, "show");
        Assert.Contains("player (2.00, 0.00, 0.00) standing", output);
        Assert.Contains("rift rift", output);
        Assert.Contains("Gold chest open", output);
    }

    [Fact]
    public void CheckpointActivatesAndGreysThePrevious()
    {
        // The scale is matched only as "1." because the activation can still be scaling at 0.3 s.
        // Once B is active, A turns grey, and both scales read 1.00.
        Assert.Contains("Checkpoint A active, scale 1.", Run(Dungeon, "axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "show"));
        var output = Run("wait 1.5", Left, Up, Right, "show");
        Assert.Contains("Checkpoint A grey, scale 1.00", output);
        Assert.Contains("Checkpoint B active, scale 1.00", output);
    }

    [Fact]
    public void EnteringARoomResetsItAndMovesTheCamera()
    {
        // Each room entered moves the camera to its own position 10 above, and re-entering a room
        // resets its rift. The Right that follows shows "rift rift" in the next room.
        var output = Run(Dungeon, Up, Left, Right, "wait 1", "show");
        Assert.Contains("camera (1.00, 10.00, 1.00)", output);
        Assert.Contains("rift hole", output);
        output = Run(Right, "show");
        Assert.Contains("camera (7.00, 10.00, 3.00)", output);
        Assert.Contains("rift rift", output);
        Assert.Contains("camera (3.00, 10.00, 3.00)", Run(Left, "show"));
    }

    [Fact]
    public void PauseMenuStopsTimeAndLeaves()
    {
        // Pause toggles with the key or the Resume button. Time.timeScale is static, so both ways
        // out (MainMenu and ExitGame) are checked to leave it at 1.
        Assert.Contains("pause shown, time scale 0", Run(Dungeon, "press Pause", "show"));
        Assert.Contains("pause hidden, time scale 1", Run("press Pause", "show"));
        Assert.Contains("pause hidden, time scale 1", Run("press Pause", "click OnClick_Resume", "show"));
        Assert.Contains("scene 1", Run("press Pause", "click OnClick_MainMenu", "show"));
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("the game quit", Run(Dungeon, "press Pause", "click OnClick_ExitGame"));
        Assert.Equal(1, Time.timeScale);
    }

    // Library components

    [Fact]
    public void SaveDataSavesLoadsChecksAndDeletes()
    {
        SaveData.Save(42, "answer", 3);
        // Each key is stored as saves/<slot>/<key>.txt under the persistent data path.
        Assert.True(File.Exists(Path.Combine(data, "saves", "3", "answer.txt")));
        Assert.Equal(42, SaveData.Load<int>("answer", 3));
        Assert.True(SaveData.CheckExist(3));
        SaveData.DeleteSave(3);
        Assert.False(SaveData.CheckExist(3));
    }

    [Fact]
    public void SaveDataLogsWhatCannotBeSerialised()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        // A value that cannot be serialised logs "Save failed" first. The earlier value under the
        // same key still loads.
        SaveData.Save("kept", "object", 0);
        SaveData.Save(new GameObject("not serialisable"), "object", 0);
        Assert.StartsWith("Save failed", output.ToString());
        Assert.Equal("kept", SaveData.Load<string>("object", 0));
    }

    [Fact]
    public void AutoDestructShurikenDestroysOrDeactivatesOnceDead()
    {
        // Scene 3 holds the effect objects. At 0.6 s the shuriken is still active. By 1.6 s the
        // plain one is destroyed and the OnlyDeactivate one is only inactive.
        var output = Run("scene 3", "wait 0.6", "show");
        Assert.Contains("CFX_AutoDestructShuriken active", output);
        output = Run("wait 1", "show");
        Assert.Contains("CFX_AutoDestructShuriken destroyed", output);
        Assert.Contains("CFX_AutoDestructShuriken OnlyDeactivate inactive", output);
    }

    [Fact]
    public void AutoRotateTurnsItsObject()
    {
        // After 1 s the position is unchanged and the y angle is 90, which is 90 degrees a second.
        Assert.Contains("CFX_AutoRotate active, at (0.00, 0.00, 0.00), turned (0.00, 90.00, 0.00)", Run("scene 3", "wait 1", "show"));
    }

    [Fact]
    public void DemoRotateCameraOrbitsWhileRotating()
    {
        // The camera sits at distance 10 from the origin (sqrt(25 + 75)). Once the static rotating
        // flag is cleared, it stays there for another second.
        Assert.Contains("CFX_Demo_RotateCamera active, at (-5.00, 0.00, -8.66)", Run("scene 3", "wait 1", "show"));
        CFX_Demo_RotateCamera.rotating = false;
        Assert.Contains("CFX_Demo_RotateCamera active, at (-5.00, 0.00, -8.66)", Run("wait 1", "show"));
    }

    [Fact]
    public void DestroyParticleDestroysOnceStopped()
    {
        Assert.Contains("DestroyParticle active", Run("scene 3", "wait 0.4", "show"));
        // The particle object is still active at 0.4 s and destroyed by 0.6 s.
        Assert.Contains("DestroyParticle destroyed", Run("wait 0.2", "show"));
    }

    [Fact]
    public void DebugControllerDrawsFrameTimeAndTouches()
    {
        // With no touches, the overlay reads 16.7 ms, which is 1000 / 60, at 60 fps.
        Assert.Contains("overlay 16.7 ms (60 fps) / 0 touch", Run(Dungeon, "wait 2", "show"));
    }
}
