using System;
using System.IO;
using Assets.Source.DataControl.GameData;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveDataTests
{
    static DataContainer NewContainer()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid()));
        var data = ScriptableObject.CreateInstance<DataContainer>();
        data.upgradesData = new DataContainer.UpgradesData();
        data.levelSettings = new[] { new DataContainer.LevelSettings { bonus = 100 }, new DataContainer.LevelSettings { bonus = 200 } };
        data.initializeContainer();
        return data;
    }

    [Fact]
    public void SavedProgressComesBackButLevelRulesComeFromTheAsset()
    {
        var saved = NewContainer();
        saved.userCash = 750;
        saved.currentLevel = 1;
        saved.controlType = DataContainer.ControlTypes.GYRO;
        saved.upgradesData.engine = 2;
        saved.levelSettings[1].state = DataContainer.LevelSettings.LevelState.Open;
        saved.saveContainer();

        var loaded = ScriptableObject.CreateInstance<DataContainer>();
        loaded.levelSettings = new[] { new DataContainer.LevelSettings { bonus = 111 }, new DataContainer.LevelSettings { bonus = 222 } };
        loaded.loadContainer();

        Assert.Equal((750, 1, DataContainer.ControlTypes.GYRO, 2), (loaded.userCash, loaded.currentLevel, loaded.controlType, loaded.upgradesData.engine));
        Assert.Equal(DataContainer.LevelSettings.LevelState.Open, loaded.levelSettings[1].state);
        Assert.Equal(222, loaded.levelSettings[1].bonus);
    }

    [Fact]
    public void UnreadableSaveFileIsWrittenAnew()
    {
        var data = NewContainer();
        string path = Path.Combine(Application.persistentDataPath, "GameData.dat");
        File.WriteAllText(path, "not a save file");
        data.userCash = 30;

        data.loadContainer();

        var reloaded = NewContainerAt(Path.GetDirectoryName(path));
        Assert.Equal(30, reloaded.userCash);
    }

    static DataContainer NewContainerAt(string folder)
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        var data = ScriptableObject.CreateInstance<DataContainer>();
        data.levelSettings = new[] { new DataContainer.LevelSettings(), new DataContainer.LevelSettings() };
        data.loadContainer();
        return data;
    }
}
