// The engine's part (not the game's code): builds in code the scene that the editor would hold, with
// every reference wired and every value set as the inspector would.
using System;
using System.Linq;
using Assets.Source.Audio;
using Assets.Source.DataControl.GameData;
using Assets.Source.Masters;
using Assets.Source.Misc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in code: the masters, the truck and world, the prefabs, and the canvas
/// screens whose buttons call the masters. Object names double as the paths Example.Find uses.
/// </summary>
static class Scene
{
    /// <summary>
    /// A null parent leaves the object at the root. Setting transform.parent keeps the world
    /// position, so later world placement via At is not shifted by the parent.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Deactivates and returns the same object, so it can wrap Make and At inline.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Replaces both the world position and the rotation. Only a turn about the vertical axis (yaw,
    /// in degrees) can be given.
    /// </summary>
    static GameObject At(GameObject go, float x, float y, float z, float yaw = 0)
    {
        go.transform.position = new Vector3(x, y, z);
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return go;
    }

    /// <summary>
    /// The extra components are added before the Button. With a null onClick no listener is
    /// attached, and the caller wires the button itself or leaves it to other components.
    /// </summary>
    static Button MakeButton(string name, GameObject parent, UnityAction onClick, params Type[] components)
    {
        var button = Make(name, parent, components).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Creates a new object with that name, holding just the one component T, and returns the
    /// component.
    /// </summary>
    static T Made<T>(string name, GameObject parent) where T : Component => Make(name, parent).AddComponent<T>();

    public static void Build()
    {
        // Every object below is created between BeginLoad and EndLoad.
        Host.BeginLoad();

        var gm = Made<GameMaster>("GameMaster", null);
        var ui = Made<UIMaster>("UIMaster", null);
        var rescue = Made<RescueMaster>("RescueMaster", null);
        var menu = Made<MenuMaster>("MenuMaster", null);
        menu.adMobMan = menu.gameObject.AddComponent<AdMobManager>();
        // MenuMaster.Awake initializes and loads this container and everything else reads it
        // through DataContainer.instance, so it is assigned here, right after the component is
        // made.
        menu.dataContainer = Data();

        // Each AudioSource is a child object. AudioMaster.StopPlaying stops all five, so none may
        // be left unset.
        var audio = Made<AudioMaster>("AudioMaster", null);
        audio.levelBG = Made<AudioSource>("LevelMusic", audio.gameObject);
        audio.levelComplete = Made<AudioSource>("LevelComplete", audio.gameObject);
        audio.levelFailed = Made<AudioSource>("LevelFailed", audio.gameObject);
        audio.gearShift = Made<AudioSource>("GearShiftSound", audio.gameObject);
        audio.buttonClick = Made<AudioSource>("ClickSound", audio.gameObject);

        // The MainCamera tag is Unity's usual way to find the main camera.
        Make("MainCamera", null, typeof(Camera), typeof(RCCCamManager)).tag = "MainCamera";

        // The world: the truck with its trailer, cargo area and crane; spawn points with finish
        // arrows; checkpoints; log piles; rescue points; a wall to drive into.
        var world = Make("World", null);
        var truck = Make("Truck", world, typeof(RCCCarControllerV2), typeof(Rigidbody), typeof(BoxCollider), typeof(Manipulator), typeof(CarCollider));
        // CheckPoint and FinishContainer react only to colliders tagged Player.
        truck.tag = "Player";
        var car = truck.GetComponent<RCCCarControllerV2>();
        car.maxspeed = 120;
        var trailer = Make("Trailer", truck, typeof(Rigidbody), typeof(BoxCollider));
        // Local offsets place the trailer 6.09 units behind the truck, and the cargo area above
        // and slightly behind its origin.
        trailer.transform.localPosition = new Vector3(0, 0, -6.09f);
        var cargoArea = Make("CargoArea", truck, typeof(BoxCollider));
        cargoArea.transform.localPosition = new Vector3(0, 1.918f, -1.872f);
        cargoArea.GetComponent<BoxCollider>().size = new Vector3(3, 2, 4);
        // Crane, Boom and Grabber form a parent chain. The grabber's children are the logs it
        // holds.
        var crane = Make("Crane", truck);
        var boom = Make("Boom", crane);
        var manipulator = truck.GetComponent<Manipulator>();
        manipulator.grabber = Make("Grabber", boom, typeof(BoxCollider)).AddComponent<LogTrigger>();
        // Manipulator.Awake stores these parts' local rotations, in this order, as the folded pose
        // that ReleaseUp restores.
        manipulator.craneParts = new[] { crane.transform, boom.transform };

        gm.playerCarGO = truck;
        gm.trailer = trailer;
        gm.cargoSpawnPoint = cargoArea.transform;
        gm.topCollider = Make("TopCollider", truck, typeof(BoxCollider));
        gm.explosionGO = Hidden(Make("Explosion", truck));

        var spawnPoints = Make("SpawnPoints", world);
        // Seven spawn points at x = 0, 100, ..., 600 and z = 10, each turned 90 degrees.
        gm.spawnPoints = new Transform[7];
        for (int i = 0; i < 7; i++)
        {
            var sp = At(Make("SpawnPoint" + (i + 1), spawnPoints, typeof(BoxCollider)), 100 * i, 0, 10, 90);
            // The arrow is created as the spawn point's first child because FinishContainer takes
            // GetChild(0) as the arrow. It starts hidden, 4 units above the point.
            At(Hidden(Make("Arrow" + (i + 1), sp)), 100 * i, 4, 10);
            gm.spawnPoints[i] = sp.transform;
        }

        var checkPoints = Make("CheckPoints", world);
        gm.checkPoints = new CheckPoint[4];
        for (int i = 0; i < 4; i++)
        {
            // Four checkpoints at x = 50, 150, 250 and 350.
            gm.checkPoints[i] = At(Make("CheckPoint" + (i + 1), checkPoints, typeof(BoxCollider)), 100 * i + 50, 0, 0).AddComponent<CheckPoint>();
            // ind runs 1 to 4, the numbers used in each level's checkPoints list. For example, the
            // first level's {2, 1, 3} asks for CheckPoint2, then CheckPoint1, then CheckPoint3.
            gm.checkPoints[i].ind = i + 1;
        }

        var piles = Make("Piles", world);
        gm.freerideCargoSpawnPoints = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            // Two piles at x = 400, with z = 50 and z = 80, each with a 6 × 4 × 6 box collider.
            var pile = At(Make("Pile" + (i + 1), piles, typeof(BoxCollider)), 400, 0, 50 + 30 * i);
            pile.GetComponent<BoxCollider>().size = new Vector3(6, 4, 6);
            var spawn = pile.AddComponent<LogsSpawnPoint>();
            spawn.spawnPos = new Vector3(0, 1, 0);
            spawn.spawnRot = new Vector3(0, 0, 90);
            gm.freerideCargoSpawnPoints[i] = pile.transform;
        }

        ui.rescueCP = Make("RescuePoints", world);
        // RescuePoint1 is at x = 420 and RescuePoint2 at x = 200, both under the object UIMaster
        // keeps as rescueCP.
        At(Make("RescuePoint1", ui.rescueCP, typeof(BoxCollider), typeof(RescueCheckPoint)), 420, 0, 0);
        At(Make("RescuePoint2", ui.rescueCP, typeof(BoxCollider), typeof(RescueCheckPoint)), 200, 0, 0);
        At(Make("Wall", world, typeof(BoxCollider)), 0, 0, 30);
        // MenuMaster shows this car only in the start and levels menu states.
        ui.startMenuCar = Hidden(Make("StartMenuCar", world));

        // Prefabs stay out of the scene until instantiated.
        gm.logsPrefab = Hidden(Make("LogsCargo", null, typeof(BoxCollider)));
        // Prefabs are root objects kept inactive. Their copies carry the Cargo tag, which
        // Manipulator.ReleaseAll checks before letting a held object go.
        gm.barrelsPrefab = Hidden(Make("BarrelsCargo", null, typeof(BoxCollider)));
        gm.logFreeridePrefab = Hidden(Make("FreerideLog", null, typeof(BoxCollider), typeof(Log), typeof(LogDestroy)));
        // The chained assignment gives all three prefabs the same tag.
        gm.logsPrefab.tag = gm.barrelsPrefab.tag = gm.logFreeridePrefab.tag = "Cargo";

        // The screens and their buttons.
        var canvas = Make("Canvas", null);
        // Every screen starts hidden. MenuMaster.OnGameStateChange activates the one that matches
        // each state. The garage is not among them and is opened and closed only by its own
        // buttons.
        var startMenu = menu.startMenu = Hidden(Make("StartMenu", canvas));
        var levelsMenu = menu.levelsMenu = Hidden(Make("LevelsMenu", canvas));
        var game = menu.gameScreen = Hidden(Make("GameScreen", canvas));
        var pause = menu.pauseScreen = Hidden(Make("PauseScreen", canvas));
        var win = menu.winScreen = Hidden(Make("WinScreen", canvas));
        var lose = menu.loseScreen = Hidden(Make("LoseScreen", canvas));
        var garage = Hidden(Make("Garage", canvas));

        MakeButton("Levels", startMenu, ui.OpenLevelsMenu);
        MakeButton("GarageButton", startMenu, () => garage.SetActive(true));
        MakeButton("ResetProgress", startMenu, menu.dataContainer.resetAllToInitialValues);
        // Made with no listener: OpenUrl is on the same object, and its OpenLink is attached once
        // link is set.
        var link = MakeButton("Link", startMenu, null, typeof(OpenUrl)).GetComponent<OpenUrl>();
        link.link = "https://example.com/more-games";
        link.GetComponent<Button>().onClick.AddListener(link.OpenLink);

        var levels = menu.dataContainer.levelSettings;
        // One button per level settings entry. MenuMaster later indexes levelSettings with the
        // same i as levelButtons, so the two lengths must agree, which building from levels.Length
        // ensures.
        menu.levelButtons = new Button[levels.Length];
        for (int i = 0; i < levels.Length; i++)
        {
            // A C# for loop shares one variable across iterations. Copying i gives each lambda its
            // own index: without the copy, every button would pass 5, the value i ends at.
            int level = i;
            menu.levelButtons[i] = MakeButton("Level" + (i + 1), levelsMenu, () => menu.SelectLevel(level));
        }
        MakeButton("Freeride", levelsMenu, ui.StartFreeride);
        MakeButton("Back", levelsMenu, ui.OpenStartMenu);

        ui.tutorCanvas = Hidden(Make("Tutorial", canvas)).AddComponent<Tutorial>();
        // MenuMaster.Start may call UpdateTutorText, which writes to messageText, so the text is
        // wired here with the tutorial.
        ui.tutorCanvas.messageText = Made<Text>("TutorialText", ui.tutorCanvas.gameObject);
        MakeButton("OK", ui.tutorCanvas.gameObject, ui.CloseTutorial);

        ui.chooseSteeringScreen = Hidden(Make("SteeringChoice", canvas));
        // The same three steering buttons are built again on the pause screen, so names such as
        // Wheel appear twice. Example.Find tells them apart by path, e.g. PauseScreen/Wheel.
        SteeringButtons(ui, ui.chooseSteeringScreen);

        MakeButton("Pause", game, ui.PauseOn);
        MakeButton("Map", game, ui.MapBtn);
        ui.rescueBtn = MakeButton("Rescue", game, rescue.ShowPopup).gameObject;
        MakeButton("Horn", game, null, typeof(AudioSource), typeof(HornButton), typeof(ButtonMovement));
        // The gear box button has no listener of its own. GameMaster is given its GameObject.
        ui.gearBoxButton = MakeButton("GearBox", game, null);
        gm.GearBoxButton = ui.gearBoxButton.gameObject;
        ui.gearBoxScrollbar = Made<Scrollbar>("GearBoxScrollbar", game);
        // Each pair (Off shown, On hidden) calls the same UIMaster method.
        ui.lowOffButton = MakeButton("LowGearOff", game, ui.LowGear).gameObject;
        ui.lowOnButton = Hidden(MakeButton("LowGearOn", game, ui.LowGear).gameObject);
        ui.diffLockOffButton = MakeButton("DiffLockOff", game, ui.DiffLock).gameObject;
        ui.diffLockOnButton = Hidden(MakeButton("DiffLockOn", game, ui.DiffLock).gameObject);

        // The crane and drive buttons switch between the crane UI and the drive mode; the driving
        // controls stay, so a start in crane mode (which hides the crane UI) never leaves the player without them.
        var drive = Make("DriveUI", game);
        drive.AddComponent<DriveMode>().playerCarGO = truck;
        ui.CraneUI = Hidden(Make("CraneUI", game));
        ui.CraneUI.AddComponent<CraneMode>().playerCarGO = truck;
        ui.craneButton = MakeButton("CraneButton", game, () => { drive.SetActive(false); ui.CraneUI.SetActive(true); }).gameObject;
        MakeButton("DriveButton", ui.CraneUI, () => { ui.CraneUI.SetActive(false); drive.SetActive(true); });
        // The object is made with a RectTransform, which replaces its Transform, so the cast
        // holds.
        ui.steeringWheel = (RectTransform)Make("SteeringWheel", game, typeof(RectTransform)).transform;
        // The order LeftArrow, RightArrow, Gas, Brake matters: arrows takes the first two entries.
        ui.inputs = new[] { "LeftArrow", "RightArrow", "Gas", "Brake" }.Select(n => Make(n, game, typeof(ButtonMovement)).AddComponent<RCCUIController>()).ToArray();
        ui.arrows = new[] { ui.inputs[0].gameObject, ui.inputs[1].gameObject };
        // A one-element array holding the single timer text.
        ui.timerTexts = new[] { Made<Text>("Timer", Make("TimerPanel", game)) };
        ui.crashCounter = Made<Text>("Crashes", Make("CrashPanel", game));

        MakeButton("Resume", pause, ui.PauseOff);
        MakeButton("Restart", pause, ui.Restart);
        MakeButton("MainMenu", pause, ui.ToMainMenu);
        SteeringButtons(ui, pause);

        ui.bonusText = Made<Text>("BonusText", win);
        ui.nextLevelButton = MakeButton("NextLevel", win, ui.NextLevel);
        // Restart and MainMenu exist under the pause, win and lose screens alike, so commands name
        // them by path, e.g. WinScreen/Restart.
        MakeButton("Restart", win, ui.Restart);
        MakeButton("MainMenu", win, ui.ToMainMenu);
        MakeButton("Restart", lose, ui.Restart);
        MakeButton("MainMenu", lose, ui.ToMainMenu);

        rescue.rescuePopup = Hidden(Make("RescuePopup", canvas));
        rescue.rescuePriceText = Made<Text>("RescuePrice", rescue.rescuePopup);
        rescue.callButton = MakeButton("Call", rescue.rescuePopup, rescue.CallBtnClick);
        MakeButton("Cancel", rescue.rescuePopup, rescue.CancelBtnClick);
        // The rescue price is 200.
        rescue.rescuePrice = 200;

        var shop = garage.AddComponent<UpgradeMaster>();
        // Four prices, the first of them 0.
        shop.prices = new[] { 0, 500, 1000, 2000 };
        shop.engineBtn = MakeButton("Engine", garage, shop.UpgradeEngine);
        shop.enginePriceText = Made<Text>("EnginePrice", garage);
        shop.engineLevelText = Made<Text>("EngineLevel", garage);
        shop.brakesBtn = MakeButton("Brakes", garage, shop.UpgradeBrakes);
        shop.brakesPriceText = Made<Text>("BrakesPrice", garage);
        shop.brakesLevelText = Made<Text>("BrakesLevel", garage);
        shop.tiresBtn = MakeButton("Tires", garage, shop.UpgradeTires);
        shop.tiresPriceText = Made<Text>("TiresPrice", garage);
        shop.tiresLevelText = Made<Text>("TiresLevel", garage);
        MakeButton("CloseGarage", garage, () => garage.SetActive(false));

        // Closes the load opened by BeginLoad at the top.
        Host.EndLoad();
    }

    /// <summary>
    /// Builds the Wheel, Arrows and Gyro buttons under the given parent, each calling the matching
    /// UIMaster method.
    /// </summary>
    static void SteeringButtons(UIMaster ui, GameObject parent)
    {
        MakeButton("Wheel", parent, ui.ControlsDriveWheel);
        MakeButton("Arrows", parent, ui.ControlsArrows);
        MakeButton("Gyro", parent, ui.ControlsGyro);
    }

    // The DataContainer asset.
    static DataContainer Data()
    {
        // A ScriptableObject made in memory, standing where the editor's asset would be.
        var data = ScriptableObject.CreateInstance<DataContainer>();
        // MenuMaster.Start turns firstRun off when it finds it on, and then turns the controls
        // setup and the main tutorial on.
        data.firstRun = true;
        data.upgradesData = new DataContainer.UpgradesData();
        data.gameTutorialMessages = new[]
        {
            "Welcome, driver! Levels are in the levels menu, freeride beside them.",
            "Steer with the wheel, the arrows or by tilting; the pedals drive and brake.",
            "Win levels to earn cash, and spend it on upgrades in the garage.",
        };
        data.freerideTutorialMessages = new[]
        {
            "Freeride: drive anywhere and load logs at the piles with the crane.",
            "Stuck? Rescue takes you back to the last rescue point you passed.",
        };
        // Five levels, so five level buttons. Only the first sets its state to Open. Point numbers
        // are the spawn point and checkpoint numbers built above. The last level has no
        // checkpoints and asks for two logs instead.
        data.levelSettings = new[]
        {
            new DataContainer.LevelSettings { state = DataContainer.LevelSettings.LevelState.Open, startPointNum = 1, finishPointNum = 2, checkPoints = new[] { 2, 1, 3 }, enableCrashes = true, crashCount = 3, bonus = 500, tutorial = "Pass the checkpoints in order, then reach the finish." },
            new DataContainer.LevelSettings { startPointNum = 2, finishPointNum = 3, checkPoints = new[] { 4 }, timeLimit = 60, enableCrashes = true, crashCount = 3, bonus = 600, tutorial = "Reach the finish within a minute." },
            new DataContainer.LevelSettings { startPointNum = 3, finishPointNum = 4, checkPoints = new[] { 1 }, enableCargo = true, cargoType = DataContainer.LevelSettings.CargoType.LOGS, enableCrashes = true, crashCount = 5, bonus = 700, tutorial = "Bring the logs to the finish without losing them." },
            new DataContainer.LevelSettings { startPointNum = 4, finishPointNum = 6, checkPoints = new[] { 2 }, enableCargo = true, cargoType = DataContainer.LevelSettings.CargoType.BARRELS, enableCrashes = true, crashCount = 5, bonus = 800, tutorial = "Bring the barrels to the finish without losing them." },
            new DataContainer.LevelSettings { startPointNum = 6, finishPointNum = 7, checkPoints = new int[0], loadLogs = true, logsCount = 2, enableCrashes = true, crashCount = 3, bonus = 1000, tutorial = "Load two logs from the piles onto your truck with the crane." },
        };
        return data;
    }
}
