/*
 * Keeps player progress and per-level settings for the game, reached through a static instance,
 * and stores them as a binary file named GameData.dat under Unity's persistent data path.
 * initializeContainer publishes the instance; loadContainer reads the file and copies saved
 * progress back, but keeps level parameters from the inspector and takes only each level's state
 * from the save. If loading throws for any reason, createContainerData writes the current
 * in-memory values as a new file. saveContainer writes the same snapshot on demand, and
 * resetAllToInitialValues restores a new-game state in memory only.
 */
using Assets.Source.DataControl.Base;
using Assets.Source.Utilities;
using System;
using UnityEngine;

namespace Assets.Source.DataControl.GameData
{
	public class DataContainer : BaseDataContainer
	{
		/// <summary>
		/// Assigned only in initializeContainer, so it stays null until that method has run.
		/// </summary>
		public static DataContainer instance;

		public bool firstRun;
		public int currentLevel;

		[HideInInspector]
		public bool showControlsSetup = false;

		[HideInInspector]
		public bool showMainTutorial = false;

		[Header("Player Data")]

		[SerializeField]
		public int userCash;

		[SerializeField]
		public GameModes gameMode;

		[SerializeField]
		public ControlTypes controlType;

		[SerializeField]
		public enum GameModes
		{
			CAREER,
			FREERIDE,
		}

		[SerializeField]
		public enum ControlTypes
		{
			WHEEL,
			ARROW,
			GYRO,
		}

		[Serializable]
		public class UpgradesData
		{
			[SerializeField]
			public int engine;
			[SerializeField]
			public int brakes;
			[SerializeField]
			public int tires;
		}

		public UpgradesData upgradesData;

		[Header("Levels Settings")]
		public string[] gameTutorialMessages;
		public string[] freerideTutorialMessages;

		[Serializable]
		public class LevelSettings
		{
			[SerializeField]
			public LevelState state;

			[SerializeField]
			public bool night = false;

			[SerializeField]
			public bool enableCrashes = false;
			[SerializeField]
			public int crashCount;

			[SerializeField]
			public bool loadLogs = false;
			[SerializeField]
			public int logsCount;

			[SerializeField]
			public bool enableCargo = false;
			[SerializeField]
			public CargoType cargoType;

			[SerializeField]
			public int startPointNum;
			[SerializeField]
			public int finishPointNum;

			[SerializeField]
			public int bonus;

			[SerializeField]
			public int timeLimit;

			[SerializeField]
			public int[] checkPoints;

			[SerializeField]
			public String tutorial;

			[SerializeField]
			public enum LevelState
			{
				Close,
				Open,
				Clear,
			}

			[SerializeField]
			public enum CargoType
			{
				LOGS,
				BARRELS,
			}
		}

		public LevelSettings[] levelSettings;

		/// <summary>
		/// Snapshot written to and read from disk. Only the fields declared here are stored, so
		/// gameMode and the tutorial message arrays keep their inspector values across a load.
		/// </summary>
		[Serializable]
		public class GameDataObject
		{
			public bool firstRun;
			public int currentLevel;

			public int userCash;

			public ControlTypes controlType;

			public UpgradesData upgradesData;

			public LevelSettings[] levelSettings;

			public GameDataObject(bool firstRun, int currentLevel, int userCash, GameModes gameMode, ControlTypes controlType, 
				UpgradesData upgData, string[] gameTutorialMessages, string[] freerideTutorialMessages, LevelSettings[] levelSettings)
			{
				this.firstRun = firstRun;
				this.currentLevel = currentLevel;

				this.userCash = userCash;

				// Stores the array reference, so the snapshot shares the live LevelSettings
				// objects rather than copies of them.
				this.levelSettings = levelSettings;

				this.controlType = controlType;

				this.upgradesData = upgData;
			}
		}

		public override void initializeContainer()
		{
			DataContainer.instance = this;

			Debug.Log("<b>Data Container initialized</b>");
		}

		public override void saveContainer()
		{
			GameDataObject gameDataObject = new GameDataObject(firstRun, currentLevel, userCash, gameMode, controlType, 
				upgradesData, gameTutorialMessages, freerideTutorialMessages, levelSettings);

			String resFileName = "GameData.dat";
			String resPath = Application.persistentDataPath;
			String path = string.Format("{0}/{1}", resPath, resFileName);

			DataSerializer.WriteToBinaryFile<GameDataObject>(path, gameDataObject, false);

			Debug.Log("<color=green>[Save report] saved <b>levels</b> resources</color>\n" + "path: " + path);
		}

		public override void loadContainer()
		{
			try
			{
				GameDataObject resourcesDataObject;

				String resFileName = "GameData.dat";
				String resPath = Application.persistentDataPath;
				String path = string.Format("{0}/{1}", resPath, resFileName);

				resourcesDataObject = DataSerializer.ReadFromBinaryFile<GameDataObject>(path);

				firstRun = resourcesDataObject.firstRun;
				currentLevel = resourcesDataObject.currentLevel;
				userCash = resourcesDataObject.userCash;
				upgradesData = resourcesDataObject.upgradesData;
				controlType = resourcesDataObject.controlType;

				// Copies every level parameter except state from the inspector entries into the
				// loaded entries. Designer edits to levels therefore reach existing saves, while
				// the player's Close/Open/Clear progress comes from the file. Only indices present
				// in both arrays are touched.
				for (int i = 0; i < resourcesDataObject.levelSettings.Length && i < levelSettings.Length; i++)
				{
					resourcesDataObject.levelSettings[i].night = levelSettings[i].night;

					resourcesDataObject.levelSettings[i].enableCrashes = levelSettings[i].enableCrashes;
					resourcesDataObject.levelSettings[i].crashCount = levelSettings[i].crashCount;

					resourcesDataObject.levelSettings[i].loadLogs = levelSettings[i].loadLogs;
					resourcesDataObject.levelSettings[i].logsCount = levelSettings[i].logsCount;

					resourcesDataObject.levelSettings[i].enableCargo = levelSettings[i].enableCargo;
					resourcesDataObject.levelSettings[i].cargoType = levelSettings[i].cargoType;

					resourcesDataObject.levelSettings[i].startPointNum = levelSettings[i].startPointNum;
					resourcesDataObject.levelSettings[i].finishPointNum = levelSettings[i].finishPointNum;

					resourcesDataObject.levelSettings[i].bonus = levelSettings[i].bonus;

					resourcesDataObject.levelSettings[i].timeLimit = levelSettings[i].timeLimit;
					// Shares the inspector's checkpoint array reference instead of copying it.
					resourcesDataObject.levelSettings[i].checkPoints = levelSettings[i].checkPoints;

                    resourcesDataObject.levelSettings[i].tutorial = levelSettings[i].tutorial;
				}

				// With equal lengths the loaded array replaces the field outright. Otherwise the
				// inspector array keeps its length and only the overlapping entries are replaced.
				// For example, with 10 levels in the inspector and 8 in the save, levels 0–7 come
				// from the save and levels 8–9 keep their inspector state. With 12 in the save,
				// the extra 2 are dropped.
				if (this.levelSettings.Length == resourcesDataObject.levelSettings.Length)
					levelSettings = resourcesDataObject.levelSettings;
				else
				{
					for (int i = 0; i < resourcesDataObject.levelSettings.Length && i < levelSettings.Length; i++)
						this.levelSettings[i] = resourcesDataObject.levelSettings[i];
				}

				Debug.Log("<color=orange>[Load report] loaded <b>levels</b> resources</color>\n" + "path: " + path);
			}
			catch (Exception)
			{
				// Reached on any exception, such as a missing or unreadable file or a null array.
				// Fields assigned before the failure keep their loaded values, and whatever is in
				// memory is then written out as the new file.
				createContainerData();
			}
		}

		public override void createContainerData()
		{
			GameDataObject gameDataObject = new GameDataObject(firstRun, currentLevel,userCash, gameMode, controlType, 
				upgradesData, gameTutorialMessages, freerideTutorialMessages, levelSettings);

			String resFileName = "GameData.dat";
			String resPath = Application.persistentDataPath;
			String path = string.Format("{0}/{1}", resPath, resFileName);

			DataSerializer.WriteToBinaryFile<GameDataObject>(path, gameDataObject, false);

			Debug.Log("<color=red>[Create report] created <b>levels</b> resources</color>\n" + "path: " + path);
		}

		/// <summary>
		/// Changes only memory, so saveContainer must follow for the reset to persist. It needs
		/// levelSettings to have at least one entry and upgradesData to be non-null.
		/// </summary>
		public void resetAllToInitialValues()
		{
			firstRun = true;
			currentLevel = 0;

			foreach (LevelSettings level in levelSettings)
			{
				level.state = LevelSettings.LevelState.Close;
			}
			// Runs after the loop so that the first level ends up Open while every other level is
			// Close.
			levelSettings[0].state = LevelSettings.LevelState.Open;

			userCash = 0;

			upgradesData.engine = 0;
			upgradesData.brakes = 0;
			upgradesData.tires = 0;
		}
	}
}
