/*
 * Tests that a DataContainer saved with saveContainer comes back through loadContainer. Container
 * points PERSISTENT_DATA_PATH at this test's folder, builds two levels and calls
 * initializeContainer before any save or load. Progress fields must survive, but level bonuses
 * must keep their in-memory values. A garbled GameData.dat must be replaced with the current
 * values.
 */
using System;
using System.IO;
using Assets.Source.DataControl.GameData;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveDataTests
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own Guid folder.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid());

    // A DataContainer asset whose save folder is this test's own.
    DataContainer Container()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        var data = ScriptableObject.CreateInstance<DataContainer>();
        data.upgradesData = new DataContainer.UpgradesData();
        data.levelSettings = new[] { new DataContainer.LevelSettings { bonus = 100 }, new DataContainer.LevelSettings { bonus = 200 } };
        data.initializeContainer();
        return data;
    }

    [Fact]
    public void SavedProgressComesBackButLevelRulesComeFromTheAsset()
    {
        var saved = Container();
        saved.userCash = 750;
        saved.currentLevel = 1;
        saved.controlType = DataContainer.ControlTypes.GYRO;
        saved.upgradesData.engine = 2;
        saved.levelSettings[1].state = DataContainer.LevelSettings.LevelState.Open;
        saved.saveContainer();

        var loaded = Container();
        // Set after Container but before loading, so a surviving 222 shows the bonus is not read
        // from the save.
        loaded.levelSettings[1].bonus = 222;
        loaded.loadContainer();

        Assert.Equal((750, 1, DataContainer.ControlTypes.GYRO, 2), (loaded.userCash, loaded.currentLevel, loaded.controlType, loaded.upgradesData.engine));
        Assert.Equal(DataContainer.LevelSettings.LevelState.Open, loaded.levelSettings[1].state);
        Assert.Equal(222, loaded.levelSettings[1].bonus);
    }

    [Fact]
    public void UnreadableSaveFileIsWrittenAnew()
    {
        var data = Container();
        // The next line sets cash to 30 after this garbage is written, so reading 30 back later
        // shows that loading rewrote the file.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "GameData.dat"), "not a save file");
        data.userCash = 30;
        data.loadContainer();

        var reloaded = Container();
        reloaded.loadContainer();
        Assert.Equal(30, reloaded.userCash);
    }
}
