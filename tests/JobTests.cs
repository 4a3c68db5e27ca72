/*
 * Runs the example game under xUnit, feeding it text commands (click, enter, exit, hit, wait,
 * drive, put, turn, press, release, quit) through Run, then checking GameMaster's state,
 * DataContainer's values and scene objects found by name. xUnit builds a new instance for each
 * test, and the constructor points PERSISTENT_DATA_PATH at a new empty folder and captures Console
 * before creating Example, so every test begins as a first start with the tutorial showing.
 * ToStartMenu, StartLevel and StartFreeride chain the clicks that reach a playable state. The
 * asserts read the static GameMaster.instance, DataContainer.instance and Time.timeScale at the
 * moment they run.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Source.DataControl.GameData;
using Assets.Source.Masters;
using Assets.Source.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Assets.Source.Masters.GameMaster.GameState;
using LevelState = Assets.Source.DataControl.GameData.DataContainer.LevelSettings.LevelState;

// Each job played through the example's scene and typed commands, from a first start.
public class JobTests
{
    /// <summary>
    /// Console.SetOut sends every Console write here, so Debug.Log lines and the stubs' [ads] and
    /// [browser] prints land in it for Assert.Contains.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid());
    /// <summary>
    /// Not readonly: the first test replaces it with a new Example on the same save folder to play
    /// a second start.
    /// </summary>
    Example game;

    public JobTests()
    {
        // Application.persistentDataPath reads this variable on every access. It must be set
        // before Example is built, or the save would go to SaveData in the working folder.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
        Console.SetOut(output);
        game = new Example();
    }

    /// <summary>
    /// Clearing first means the returned text holds only what these lines printed. The lines run in
    /// order, each through Example.Run.
    /// </summary>
    string Run(params string[] lines)
    {
        output.GetStringBuilder().Clear();
        foreach (var line in lines) game.Run(line);
        return output.ToString();
    }

    static GameObject Find(string name) => Example.Find(name);
    /// <summary>
    /// Uses activeInHierarchy, so an object whose own flag is on but which sits under an inactive
    /// parent counts as inactive.
    /// </summary>
    static bool Active(string name) => Find(name).activeInHierarchy;
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    static bool Tappable(string name) => Find(name).GetComponent<Button>().interactable;
    static Vector3 Position(string name) => Find(name).transform.position;
    static State GameState => GameMaster.instance.gameState;
    static DataContainer Data => DataContainer.instance;
    /// <summary>
    /// Read on each use, so after a restart or a new level it gives whichever car GameMaster holds
    /// at that moment.
    /// </summary>
    static RCCCarControllerV2 Car => GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>();
    /// <summary>
    /// Host.Objects lists inactive objects too and drops destroyed ones, so this counts every live
    /// object with exactly that name, shown or hidden.
    /// </summary>
    static int Count(string name) => Host.Objects.Count(o => o.name == name);

    /// <summary>
    /// The first two OKs step through the tutorial messages and the third leaves the tutorial for
    /// the start menu, as the first test checks.
    /// </summary>
    void ToStartMenu() => Run("click OK", "click OK", "click OK");

    void StartLevel(int level)
    {
        // levelSettings is zero-based, so level 1 is index 0. Opening the level in data lets its
        // button be tapped.
        Data.levelSettings[level - 1].state = LevelState.Open;
        ToStartMenu();
        Run("click Levels", "click Level" + level, "click OK", "wait 0.1");
    }

    void StartFreeride(string steering = "Wheel")
    {
        ToStartMenu();
        // On a first freeride the steering choice comes before the two freeride tutorial messages,
        // which the two OKs pass.
        Run("click Levels", "click Freeride", "click SteeringChoice/" + steering, "click OK", "click OK", "wait 0.1");
    }

    [Fact]
    public void FirstStartCreatesTheSaveShowsTheTutorialAndTheNextStartLoadsIt()
    {
        // Asserted straight after construction: a first start writes GameData.dat before any
        // command runs.
        Assert.True(File.Exists(Path.Combine(saveFolder, "GameData.dat")));
        Assert.Equal(State.GameTutorial, GameState);
        Assert.Equal(Data.gameTutorialMessages[0], Text("TutorialText"));
        Run("click OK");
        Assert.Equal(Data.gameTutorialMessages[1], Text("TutorialText"));
        Run("click OK", "click OK");
        Assert.Equal(State.StartMenu, GameState);
        Assert.True(Active("StartMenu") && Active("StartMenuCar") && !Active("Tutorial"));

        // Changed in memory only. The next Example reads the same folder, so getting these values
        // back shows that quit saved them.
        Data.userCash = 350;
        Data.levelSettings[1].state = LevelState.Open;
        Run("quit");
        game = new Example();

        Assert.Equal(State.StartMenu, GameState);
        Assert.Equal(350, Data.userCash);
        Assert.Equal(LevelState.Open, Data.levelSettings[1].state);
    }

    [Fact]
    public void OpenLevelShowsItsTutorialAndAnAdThenStartsAtItsStartPoint()
    {
        ToStartMenu();
        // Level2 is still closed here, so its button cannot be tapped and the state stays at
        // LevelsMenu.
        Assert.Contains("Level2 cannot be tapped", Run("click Levels", "click Level2"));
        Assert.Equal(State.LevelsMenu, GameState);

        Run("click Level1");
        Assert.Equal(State.LevelTutorial, GameState);
        Assert.Equal(Data.levelSettings[0].tutorial, Text("TutorialText"));
        // The ad comes while the level tutorial is still shown, after the short wait and before OK
        // is clicked.
        Assert.Contains("[ads] an interstitial ad was shown", Run("wait 0.1"));
        Run("click OK");
        Assert.Equal(State.Play, GameState);
        Assert.True(Active("GameScreen") && !Active("LevelsMenu"));
        Assert.Equal(Position("SpawnPoint1"), Position("Truck"));
    }

    [Fact]
    public void CheckpointsInOrderThenTheFinishWinAndOpenTheNextLevel()
    {
        StartLevel(1);
        // Only the next checkpoint in order is active: CheckPoint2 first, then CheckPoint1, then
        // CheckPoint3.
        Assert.True(Active("CheckPoint2") && !Active("CheckPoint1") && !Active("CheckPoint3"));
        Run("enter CheckPoint2 Truck");
        Assert.True(Active("CheckPoint1") && !Active("CheckPoint2"));
        // Reaching SpawnPoint2, the finish, before CheckPoint3 does not win.
        Run("enter CheckPoint1 Truck", "enter SpawnPoint2 Truck");
        Assert.Equal(State.Play, GameState);

        Run("enter CheckPoint3 Truck", "enter SpawnPoint2 Truck");
        Assert.Equal(State.Win, GameState);
        Assert.Equal("500", Text("BonusText"));
        Assert.Equal((500, LevelState.Clear, LevelState.Open), (Data.userCash, Data.levelSettings[0].state, Data.levelSettings[1].state));
        // Read from the file rather than from memory, which shows the win is saved at once and not
        // at quit.
        var saved = DataSerializer.ReadFromBinaryFile<DataContainer.GameDataObject>(Path.Combine(saveFolder, "GameData.dat"));
        Assert.Equal((500, LevelState.Open), (saved.userCash, saved.levelSettings[1].state));

        Run("click NextLevel", "click OK");
        // currentLevel is zero-based, so 1 means level 2, which starts at SpawnPoint2, the finish
        // of level 1.
        Assert.Equal((1, State.Play), (Data.currentLevel, GameState));
        Assert.Equal(Position("SpawnPoint2"), Position("Truck"));
    }

    [Fact]
    public void CrashesCountToTheLimitThenExplodeAndRestartStartsAgain()
    {
        StartLevel(2);
        Assert.Equal("01:00", Text("Timer"));
        // Hits at 0 s and 0.5 s count once, giving 1 / 3. The later hits, at 1.1 s and 2.2 s,
        // raise the count to 2 and then 3.
        Run("hit Wall", "wait 0.5", "hit Wall");
        Assert.True(Active("CrashPanel"));
        Assert.Equal("1 / 3", Text("Crashes"));
        Run("wait 0.6", "hit Wall", "wait 1.1", "hit Wall");
        Assert.Equal("3 / 3", Text("Crashes"));
        Assert.True(Active("Explosion"));
        // The third crash shows the explosion; the loss follows a second later, with the truck
        // hidden.
        Run("wait 1");
        Assert.Equal(State.Lose, GameState);
        Assert.True(Active("LoseScreen") && !Active("Truck"));

        Run("click LoseScreen/Restart", "wait 0.1");
        Assert.Equal(State.Play, GameState);
        // Restart clears the crash count and the explosion and shows the truck again.
        Assert.Equal("0 / 3", Text("Crashes"));
        Assert.True(Active("Truck") && !Active("Explosion"));
    }

    /// <summary>
    /// One row per cause: a crash after driving at 60, a drop from height 5 to 0 within 0.3 s
    /// before a hit, a 70 degree tilt about Z, level 2's 60 s limit (its timer starts at 01:00),
    /// and level 3's cargo leaving CargoArea after it appears at 1 s.
    /// </summary>
    [Theory]
    [InlineData(1, "drive 60", "hit Wall")]
    [InlineData(1, "put Truck 0 5 10", "wait 0.3", "put Truck 0 0 10", "hit Wall")]
    [InlineData(1, "turn Truck 0 90 70")]
    [InlineData(2, "wait 60")]
    [InlineData(3, "wait 1.1", "exit CargoArea LogsCargo(Clone)")]
    public void FastFallingRolledTimedOutOrCargoLostEachLose(int level, params string[] commands)
    {
        StartLevel(level);
        Run(commands);
        // As after the third crash, the lose screen comes a second later.
        Run("wait 1");
        Assert.Equal(State.Lose, GameState);
        Assert.True(Active("LoseScreen"));
    }

    [Fact]
    public void CargoAppearsOnTheTrailerAndTheTopColliderGoesASecondLater()
    {
        StartLevel(3);
        Assert.False(Active("CraneButton"));
        Assert.Equal(0, Count("LogsCargo(Clone)"));
        // Level 3 starts with no cargo and no crane button. After a second the cargo appears as a
        // child of CargoArea, and TopCollider stays on for one more second.
        Run("wait 1");
        Assert.True(Find("CargoArea/LogsCargo(Clone)").activeInHierarchy);
        Assert.True(Active("TopCollider"));
        Run("wait 1");
        Assert.False(Active("TopCollider"));
    }

    [Fact]
    public void LoadingTheLevelsCountOfLogsWins()
    {
        StartLevel(5);
        Assert.Equal(2, Count("FreerideLog(Clone)"));
        // Entering, leaving and re-entering with the same log counts as only one of the level's
        // two logs, so play goes on.
        Run("enter CargoArea FreerideLog(Clone)#1", "exit CargoArea FreerideLog(Clone)#1", "enter CargoArea FreerideLog(Clone)#1", "wait 1.1");
        Assert.Equal(State.Play, GameState);
        // A second distinct log reaches the two needed. Each state check comes 1.1 s after the
        // entry.
        Run("enter CargoArea FreerideLog(Clone)#2", "wait 1.1");
        Assert.Equal(State.Win, GameState);
        Assert.False(Tappable("NextLevel"));
    }

    [Fact]
    public void RestartedLogLevelCountsEachLogOnce()
    {
        StartLevel(5);
        // After the restart a single log leaves the game in Play; had the entry been counted
        // twice, one log would reach the two needed.
        Run("click Pause", "click PauseScreen/Restart", "wait 0.1", "enter CargoArea FreerideLog(Clone)#1", "wait 1.1");
        Assert.Equal(State.Play, GameState);
    }

    [Fact]
    public void FreerideStartsAtTheFifthPointWithFinishesLogsTimedAdsAndNoTimeLimit()
    {
        // From a level with a time limit, whose timer must not carry over.
        StartLevel(2);
        // Leaving through the pause menu, then choosing Freeride for the first time, brings up the
        // steering choice.
        Run("click Pause", "click PauseScreen/MainMenu", "click Freeride");
        Assert.True(Active("SteeringChoice"));
        Run("click SteeringChoice/Wheel");
        Assert.Equal(Data.freerideTutorialMessages[0], Text("TutorialText"));
        Run("click OK", "click OK", "wait 0.1");
        Assert.Equal(State.Play, GameState);
        Assert.Equal(Position("SpawnPoint5"), Position("Truck"));
        Assert.Equal(new[] { true, true, true, true, false, true, false }, Enumerable.Range(1, 7).Select(i => Active("Arrow" + i)));
        Assert.True(Active("Rescue") && !Active("CrashPanel"));
        Assert.Equal(2, Count("FreerideLog(Clone)"));

        // The log is moved far from the truck, yet 300 s later play goes on, an ad has been shown
        // and a third log exists.
        Run("put FreerideLog(Clone)#1 0 0 -50");
        string later = Run("wait 300");
        Assert.Equal(State.Play, GameState);
        Assert.Contains("[ads] an interstitial ad was shown", later);
        Assert.Equal(3, Count("FreerideLog(Clone)"));
    }

    [Fact]
    public void RescueTakesTheTruckAndItsLogsBackToTheLastRescuePointForItsPrice()
    {
        StartFreeride();
        // With no cash the 200 price cannot be paid, so Call cannot be tapped, and the open popup
        // stops time.
        Run("put FreerideLog(Clone)#1 398.13 1.92 10", "click Rescue");
        Assert.Equal("200", Text("RescuePrice"));
        Assert.False(Tappable("Call"));
        Assert.Equal(0, Time.timeScale);
        Run("click Cancel");
        Assert.Equal(1, Time.timeScale);

        // Entering RescuePoint1 records the truck and the log where they stand; both are then
        // moved to the origin.
        Run("enter RescuePoint1 Truck", "put Truck 0 0 0", "put FreerideLog(Clone)#1 0 0 0");
        Data.userCash = 300;
        Run("click Rescue", "click Call");
        // 300 − 200 = 100. The truck and log return to where they stood at RescuePoint1, and time
        // runs again.
        Assert.Equal(100, Data.userCash);
        Assert.Equal(Position("SpawnPoint5"), Position("Truck"));
        Assert.Equal(new Vector3(398.13f, 1.92f, 10), Position("FreerideLog(Clone)#1"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(Active("RescuePopup"));

        // At another heading the logs on the bed are recorded too, and one destroyed since is skipped.
        Run("turn Truck 0 0 0", "put FreerideLog(Clone)#1 400 1.92 8.13", "put FreerideLog(Clone)#2 400.5 1.92 8.13", "enter RescuePoint1 Truck");
        Run("put FreerideLog(Clone)#1 0 0 0", "put FreerideLog(Clone)#2 400 1 50", "wait 300");
        Data.userCash = 300;
        Run("click Rescue", "click Call");
        Assert.Equal(new Vector3(400, 1.92f, 8.13f), Position("FreerideLog(Clone)#1"));
    }

    [Fact]
    public void GarageSellsUpgradesUpToTheLastLevelAndTheNextStartUsesThem()
    {
        Data.userCash = 3500;
        ToStartMenu();
        Run("click GarageButton");
        Assert.Equal(("LEVEL 1", "500"), (Text("EngineLevel"), Text("EnginePrice")));
        // Prices of 500 then 1000: 3500 − 500 − 1000 = 2000. The third buy costs the shown 2000
        // and leaves 0.
        Run("click Engine", "click Engine");
        Assert.Equal((2000, "LEVEL 3", "2000"), (Data.userCash, Text("EngineLevel"), Text("EnginePrice")));
        Run("click Engine");
        Assert.Equal((0, 3, "LEVEL 3"), (Data.userCash, Data.upgradesData.engine, Text("EngineLevel")));
        // At engine level 3 the Engine button goes away, and Brakes cannot be bought with no cash
        // left.
        Assert.False(Active("Engine"));
        Assert.False(Tappable("Brakes"));

        Run("click CloseGarage", "click Levels", "click Level1", "click OK");
        // The next level's car takes the upgraded values, for example torque 3450 against the 3000
        // seen without upgrades in the gearbox test.
        Assert.Equal((3450f, 5000f, 0.9f), (Car.engineTorque, Car.brake, GameMaster.instance.grip));
    }

    [Fact]
    public void SteeringChosenAtTheFirstFreerideOrInPauseIsUsedAtEveryStart()
    {
        StartFreeride("Arrows");
        Assert.True(Active("LeftArrow") && !Active("SteeringWheel"));
        Assert.False(Car.steeringWheelControl || Car.useAccelerometerForSteer);

        Run("click Pause", "click PauseScreen/Gyro");
        Assert.Equal(State.Pause, GameState);
        Assert.Equal(DataContainer.ControlTypes.GYRO, Data.controlType);
        // Cleared by hand so that the next assertion shows the start itself sets tilt steering
        // from the saved choice.
        Car.useAccelerometerForSteer = false;
        Run("click PauseScreen/MainMenu", "click Freeride");
        // The steering choice is not asked again, so the freeride tutorial comes at once.
        Assert.Equal(State.LevelTutorial, GameState);
        Run("click OK", "click OK");
        Assert.True(Car.useAccelerometerForSteer);
        Assert.False(Active("LeftArrow") || Active("SteeringWheel"));
    }

    [Fact]
    public void GearboxShowsWhenNearlyStoppedAndLowGearAndDiffLockSwitch()
    {
        StartLevel(1);
        Assert.True(Active("GearBox"));
        // The gearbox hides at speed 20 and shows again at 0. There, a click switches to reverse
        // with manual gears and plays the shift sound.
        Run("drive 20", "wait 0.1");
        Assert.False(Active("GearBox"));
        Run("drive 0", "wait 0.1", "click GearBox");
        Assert.True(Car.reverseGear && !Car.automaticGear);
        Assert.True(Find("GearShiftSound").GetComponent<AudioSource>().isPlaying);
        Run("click GearBox");
        Assert.True(!Car.reverseGear && Car.automaticGear);

        Run("click LowGearOff");
        Assert.True(Active("LowGearOn") && !Active("LowGearOff"));
        // Low gear gives torque 5000 and top speed 15; switching it off gives 3000 and 120.
        Assert.Equal((5000f, 15f), (Car.engineTorque, Car.maxspeed));
        Run("click LowGearOn");
        Assert.Equal((3000f, 120f), (Car.engineTorque, Car.maxspeed));
        Run("click DiffLockOff");
        Assert.True(Car.diffLock && Active("DiffLockOn"));
        Run("click DiffLockOn");
        Assert.True(!Car.diffLock && Active("DiffLockOff"));
    }

    [Fact]
    public void CraneModeFreezesTheTruckTheGrabberHoldsLogsAndAStartFoldsIt()
    {
        StartLevel(5);
        Run("click CraneButton");
        Assert.True(Active("CraneUI") && !Active("DriveUI"));
        // Crane mode sets both bodies kinematic; DriveButton clears the truck's again.
        Assert.True(Find("Truck").GetComponent<Rigidbody>().isKinematic && Find("Trailer").GetComponent<Rigidbody>().isKinematic);
        Run("enter Grabber FreerideLog(Clone)#1");
        // The grabbed log becomes a child of Grabber; once released, it is found under World
        // again.
        Assert.True(Active("Grabber/FreerideLog(Clone)"));
        Run("exit Grabber FreerideLog(Clone)");
        Assert.True(Active("World/FreerideLog(Clone)#2"));
        Run("click DriveButton");
        Assert.False(Find("Truck").GetComponent<Rigidbody>().isKinematic);

        Data.levelSettings[2].state = LevelState.Open;
        Run("turn Crane 0 45 0", "click Pause", "click PauseScreen/MainMenu", "click Level3", "click OK");
        // Starting a level puts the crane back at its rest rotation, undoing the 45 degree turn.
        Assert.Equal(Quaternion.identity, Find("Crane").transform.localRotation);
    }

    [Fact]
    public void PauseMapHornButtonsLinkAndResetProgress()
    {
        StartLevel(1);
        Run("click Pause");
        // Pause and the map each set timeScale to 0, and leaving them restores 1.
        Assert.True(Active("PauseScreen") && Time.timeScale == 0);
        Run("click Resume");
        Assert.True(GameState == State.Play && Time.timeScale == 1);
        Run("click Map");
        Assert.Equal(0, Time.timeScale);
        Run("click Map");
        Assert.Equal(1, Time.timeScale);

        var rest = Position("Horn");
        Run("press Horn", "wait 0.5");
        Assert.True(Find("Horn").GetComponent<AudioSource>().isPlaying);
        // Held for 0.5 s, the horn sits 3 units lower and plays. Released, it is back at rest and
        // silent.
        Assert.Equal(rest.y - 3, Position("Horn").y);
        Run("release Horn", "wait 0.1");
        Assert.False(Find("Horn").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(rest, Position("Horn"));

        Run("click Pause", "click PauseScreen/MainMenu", "click Back");
        // Back from the levels menu reaches the start menu with the truck gone.
        Assert.True(GameState == State.StartMenu && !Active("Truck"));
        Assert.Contains("[browser] opens https://example.com/more-games", Run("click Link"));
        Data.userCash = 900;
        Run("click ResetProgress");
        // Reset clears the cash, marks a first run again, and leaves level 1 open and level 5
        // closed.
        Assert.Equal((0, true, LevelState.Open, LevelState.Close), (Data.userCash, Data.firstRun, Data.levelSettings[0].state, Data.levelSettings[4].state));
    }
}
