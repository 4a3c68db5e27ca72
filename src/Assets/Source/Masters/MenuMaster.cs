/*
 * Drives the screens from the game's state: on every GameMaster state change it hides all screens
 * but the matching one, then moves some states straight on to the next. Awake loads the save data
 * and subscribes to the static event, and OnDestroy unsubscribes. Start picks the first state: the
 * main tutorial, returning to the start menu, or the start menu itself. SelectLevel begins a
 * career level through ShowAdStart, then LevelTutorial, with StartLevel as the tutorial's next
 * state.
 */
using Assets.Source.DataControl.GameData;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Source.Masters
{
    /// <summary>
    /// The game starts here: it loads the save data and shows the screen of each game state.
    /// </summary>
    public class MenuMaster : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Other scripts reach the menu through it.
        /// </summary>
        public static MenuMaster instance;

        public AdMobManager adMobMan;
        public DataContainer dataContainer;

        [Header("Screens")]
        public GameObject startMenu;
        public GameObject levelsMenu;
        public GameObject gameScreen;
        public GameObject pauseScreen;
        public GameObject winScreen;
        public GameObject loseScreen;
        public Button[] levelButtons;

        void Awake()
        {
            instance = this;
            // The container is initialized before it is loaded, and both happen before Start reads
            // DataContainer.instance.
            dataContainer.initializeContainer();
            dataContainer.loadContainer();
            // The event is static, so OnDestroy must remove this handler, or a destroyed menu
            // would still be called.
            GameMaster.onGameStateChange += OnGameStateChange;
        }

        void OnDestroy()
        {
            GameMaster.onGameStateChange -= OnGameStateChange;
        }

        void Start()
        {
            // The first run also shows the steering choice at the first freeride start.
            if (DataContainer.instance.firstRun)
            {
                DataContainer.instance.firstRun = false;
                DataContainer.instance.showControlsSetup = true;
                DataContainer.instance.showMainTutorial = true;
            }

            if (DataContainer.instance.showMainTutorial)
            {
                // nextState is set before the state change, so the tutorial already knows where to
                // go when it closes.
                UIMaster.instance.tutorCanvas.UpdateTutorText(DataContainer.instance.gameTutorialMessages);
                UIMaster.instance.tutorCanvas.nextState = GameMaster.GameState.StartMenu;
                GameMaster.instance.ChangeGameState(GameMaster.GameState.GameTutorial);
            }
            else
                GameMaster.instance.ChangeGameState(GameMaster.GameState.StartMenu);
        }

        public void SelectLevel(int level)
        {
            // level is a 0-based index into levelSettings, e.g. the button Level1 passes 0.
            DataContainer.instance.gameMode = DataContainer.GameModes.CAREER;
            DataContainer.instance.currentLevel = level;
            UIMaster.instance.tutorCanvas.UpdateTutorText(new string[] { DataContainer.instance.levelSettings[level].tutorial });
            UIMaster.instance.tutorCanvas.nextState = GameMaster.GameState.StartLevel;
            // The handler for ShowAdStart moves on to LevelTutorial at once, so this call ends
            // with the tutorial shown.
            GameMaster.instance.ChangeGameState(GameMaster.GameState.ShowAdStart);
        }

        void OnGameStateChange(GameMaster.GameState state)
        {
            // Screens first: a state below may move on to another one, which shows its own.
            bool menu = state == GameMaster.GameState.StartMenu || state == GameMaster.GameState.LevelsMenu;
            UIMaster.instance.chooseSteeringScreen.SetActive(false);
            UIMaster.instance.startMenuCar.SetActive(menu);
            UIMaster.instance.tutorCanvas.gameObject.SetActive(state == GameMaster.GameState.GameTutorial || state == GameMaster.GameState.LevelTutorial);
            startMenu.SetActive(state == GameMaster.GameState.StartMenu);
            levelsMenu.SetActive(state == GameMaster.GameState.LevelsMenu);
            gameScreen.SetActive(state == GameMaster.GameState.Play);
            pauseScreen.SetActive(state == GameMaster.GameState.Pause);
            winScreen.SetActive(state == GameMaster.GameState.Win);
            loseScreen.SetActive(state == GameMaster.GameState.Lose);

            switch (state)
            {
                case GameMaster.GameState.LevelsMenu:
                    for (int i = 0; i < levelButtons.Length; i++)
                    {
                        // A level button is interactable unless its level's state is Close.
                        // levelButtons must not be longer than levelSettings.
                        levelButtons[i].interactable = DataContainer.instance.levelSettings[i].state != DataContainer.LevelSettings.LevelState.Close;
                    }
                    break;
                case GameMaster.GameState.ShowAd:
                    // The ad flag is set, then a nested ChangeGameState moves straight to
                    // StartLevel from inside this handler.
                    adMobMan.showInterstitialAd = true;
                    GameMaster.instance.ChangeGameState(GameMaster.GameState.StartLevel);
                    break;
                case GameMaster.GameState.ShowAdStart:
                    adMobMan.showInterstitialAd = true;
                    GameMaster.instance.ChangeGameState(GameMaster.GameState.LevelTutorial);
                    break;
                case GameMaster.GameState.StartLevel:
                    // GameMaster starts the game before UIMaster does.
                    GameMaster.instance.StartGame();
                    UIMaster.instance.StartGame();
                    break;
            }
        }

        void OnApplicationQuit()
        {
            // Saves the container when the application quits.
            DataContainer.instance.saveContainer();
        }
    }
}
