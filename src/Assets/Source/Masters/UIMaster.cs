/*
 * Drives the in-level HUD and menu buttons of a driving game, passing presses on as GameMaster
 * state changes and as settings on the player's RCCCarControllerV2. StartGame prepares a level: it
 * hides the crane UI and timer panels, rewires the gearbox controls, restarts the level music,
 * matches the low-gear and diff-lock buttons to GameMaster and applies the saved control type.
 * Update then keeps the career timer and crash counter panels in step with GameMaster every frame.
 * The other methods are UI callbacks that play a click, change Time.timeScale or DataContainer,
 * and request the next game state.
 */
using Assets.Source.DataControl.GameData;
using Assets.Source.Audio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Source.Masters
{
    /// <summary>
    /// Awake assigns the static instance unconditionally, while singleton() keeps the first
    /// instance and destroys later copies.
    /// </summary>
    public class UIMaster : MonoBehaviour, Assets.Source.Utilities.ISingleton
    {
        // single-tone
        #region
        public static UIMaster instance;
        #endregion

        [Header("Screens")]
        public Tutorial tutorCanvas;
        public GameObject CraneUI;
        public Text bonusText;
        public Text crashCounter;
        /// <summary>
        /// The parent panel of each text is shown or hidden, not the text itself, so every entry
        /// needs a parent object.
        /// </summary>
        public Text[] timerTexts;
        /// <summary>
        /// UpdateLoseScreen releases these virtual input buttons and zeroes their values.
        /// </summary>
        public RCCUIController[] inputs;
        public GameObject chooseSteeringScreen;
        public Button nextLevelButton;
        /// <summary>
        /// Works as a two-position switch: value 0 is automatic drive and value 1 is reverse, as
        /// read by ChangeGear.
        /// </summary>
        public Scrollbar gearBoxScrollbar;
        public Button gearBoxButton;
        public GameObject startMenuCar;

        [Header("OffRoad Buttons")]
        public GameObject lowOffButton;
        public GameObject lowOnButton;
        public GameObject diffLockOffButton;
        public GameObject diffLockOnButton;

        [Header("Controls")]
        public RectTransform steeringWheel;
        public GameObject[] arrows;
        /// <summary>
        /// StartGame shows the rescue controls only in freeride.
        /// </summary>
        public GameObject rescueBtn;
        public GameObject rescueCP;
        public GameObject craneButton;

        private void Awake()
        {
            // Set in Awake so that other components can reach the HUD through UIMaster.instance
            // from their Start onward.
            instance = this;
        }

        void Update()
        {
            // The timer shows only while GameMaster counts time in career mode; in other modes the
            // panels stay hidden as StartGame left them.
            if (GameMaster.instance.countTime && DataContainer.instance.gameMode == DataContainer.GameModes.CAREER)
            {
                foreach (var txt in timerTexts)
                {
                    // Timer panels are hidden by StartGame and shown again here once counting
                    // starts in career mode.
                    if (!txt.transform.parent.gameObject.activeSelf)
                        txt.transform.parent.gameObject.SetActive(true);

                    // Seconds are rounded, then split into minutes and seconds: a timer of 125.6
                    // rounds to 126, which gives 2 minutes and 6 seconds, shown as "02:06".
                    int timeInt = Mathf.RoundToInt(GameMaster.instance.timer);
                    int minutes = timeInt / 60;
                    timeInt %= 60;
                    txt.text = minutes.ToString("00") + ":" + timeInt.ToString("00");
                }
            }

            // The crash counter is hidden when crashes are off or in freeride and shown otherwise;
            // the activeSelf checks avoid calling SetActive every frame.
            if (!GameMaster.instance.enableCrashes || DataContainer.instance.gameMode == DataContainer.GameModes.FREERIDE)
            {
                if (crashCounter.transform.parent.gameObject.activeSelf)
                    crashCounter.transform.parent.gameObject.SetActive(false);
            }
            else
                if(!crashCounter.transform.parent.gameObject.activeSelf)
                crashCounter.transform.parent.gameObject.SetActive(true);

        }

        public void StartGame()
        {
            CraneUI.SetActive(false);

            foreach (var t in timerTexts)
                t.transform.parent.gameObject.SetActive(false);

            //gearbox button|slider mechanics
            gearBoxScrollbar.onValueChanged.RemoveAllListeners();
            // Listeners are removed before being added, so calling StartGame for each level
            // doesn't stack handlers that would run ChangeGear several times per change.
            gearBoxScrollbar.onValueChanged.AddListener((value) => {
                ChangeGear(value);
            });
            gearBoxButton.onClick.RemoveAllListeners();
            gearBoxButton.onClick.AddListener(() => {
                // Flips the scrollbar between its two ends; setting value raises onValueChanged,
                // so the gear itself changes through ChangeGear in the listener above.
                gearBoxScrollbar.value = gearBoxScrollbar.value == 0 ? 1 : 0;
                AudioMaster.instance.GearShift();
            });

            AudioMaster.instance.StopPlaying();
            AudioMaster.instance.PlayLevelBG();

            // When the flag is already on, the toggle method swaps its On/Off buttons and then
            // calls into GameMaster again; GameMaster decides what that call does to the flag.
            if (GameMaster.instance.lowGear)
                LowGear();

            if (GameMaster.instance.diffLock)
                DiffLock();

            if (DataContainer.instance.gameMode == DataContainer.GameModes.FREERIDE)
            {
                rescueBtn.SetActive(true);
                rescueCP.SetActive(true);
            }
            else
            {
                rescueBtn.SetActive(false);
                rescueCP.SetActive(false);
            }

            // Runs last so that the saved control type is applied to the car of this level.
            ApplyControls();
        }

        public void MapBtn()
        {
            // Pauses through the time scale alone, with no state change; any scale other than
            // exactly 1, such as 0.5, becomes 1.
            if (Time.timeScale == 1)
                Time.timeScale = 0;
            else
                Time.timeScale = 1;
        }

        public void StartFreeride()
        {
            DataContainer.instance.gameMode = DataContainer.GameModes.FREERIDE;
            // Once the last freeride tutorial message is closed, CloseTutorial enters this state.
            tutorCanvas.nextState = GameMaster.GameState.StartLevel;
            tutorCanvas.UpdateTutorText(DataContainer.instance.freerideTutorialMessages);
            AudioMaster.instance.ButtonClick();
            if (DataContainer.instance.showControlsSetup) //if it's first time playing open steering wheel preview
            {
                chooseSteeringScreen.SetActive(true);
                // Clearing the flag makes the control-selection screen appear only once; later
                // calls go straight to ShowAdStart.
                DataContainer.instance.showControlsSetup = false;
            }
            else
                GameMaster.instance.ChangeGameState(GameMaster.GameState.ShowAdStart);
        }

        /// <summary>
        /// Mirrors the three Controls methods but neither saves the type nor changes state; the
        /// GYRO branch sets only the accelerometer flag and leaves steeringWheelControl as it was.
        /// </summary>
        void ApplyControls() //Applying controls setup on the player's car
        {
            if (DataContainer.instance.controlType == DataContainer.ControlTypes.ARROW)
            {
                steeringWheel.gameObject.SetActive(false);
                foreach (var x in arrows)
                    x.SetActive(true);

                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().steeringWheelControl = false;
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().useAccelerometerForSteer = false;
            }
            else if (DataContainer.instance.controlType == DataContainer.ControlTypes.WHEEL)
            {
                steeringWheel.gameObject.SetActive(true);
                foreach (var x in arrows)
                    x.SetActive(false);

                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().steeringWheelControl = true;
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().useAccelerometerForSteer = false;
            }
            else if (DataContainer.instance.controlType == DataContainer.ControlTypes.GYRO)
            {
                steeringWheel.gameObject.SetActive(false);
                foreach (var x in arrows)
                    x.SetActive(false);

                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().useAccelerometerForSteer = true;
            }
        }

        /// <summary>
        /// Called from the steering selection screen or during pause; while paused it changes only
        /// the setup so the game stays paused, otherwise it requests the level start through
        /// ShowAdStart.
        /// </summary>
        public void ControlsDriveWheel()
        {
            steeringWheel.gameObject.SetActive(true);
            foreach (var x in arrows)
                x.SetActive(false);
            //applying configurement
            GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().steeringWheelControl = true;
            GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().useAccelerometerForSteer = false;

            //updating controls configuration preset
            DataContainer.instance.controlType = DataContainer.ControlTypes.WHEEL;

            if (GameMaster.instance.gameState != GameMaster.GameState.Pause)
                GameMaster.instance.ChangeGameState(GameMaster.GameState.ShowAdStart);
        }

        /// <summary>
        /// Follows the same flow as ControlsDriveWheel for tilt steering, setting only
        /// useAccelerometerForSteer on the car.
        /// </summary>
        public void ControlsGyro()
        {
            steeringWheel.gameObject.SetActive(false);
            foreach (var x in arrows)
                x.SetActive(false);
            //applying configurement
            GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().useAccelerometerForSteer = true;

            //updating controls configuration preset
            DataContainer.instance.controlType = DataContainer.ControlTypes.GYRO;

            if (GameMaster.instance.gameState != GameMaster.GameState.Pause)
                GameMaster.instance.ChangeGameState(GameMaster.GameState.ShowAdStart);
        }

        /// <summary>
        /// Follows the same flow as ControlsDriveWheel for arrow buttons, turning off both wheel
        /// and accelerometer steering.
        /// </summary>
        public void ControlsArrows()
        {
            steeringWheel.gameObject.SetActive(false);
            foreach (var x in arrows)
                x.SetActive(true);
            //applying configurement
            GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().steeringWheelControl = false;
            GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().useAccelerometerForSteer = false;

            DataContainer.instance.controlType = DataContainer.ControlTypes.ARROW;

            if (GameMaster.instance.gameState != GameMaster.GameState.Pause)
                GameMaster.instance.ChangeGameState(GameMaster.GameState.ShowAdStart);
        }

        public void CountCrashes(int crashNum, int limit)
        {
            // CountCrashes(2, 5), for example, shows "2 / 5".
            crashCounter.text = crashNum + " / " + limit;
        }

        public void OpenLevelsMenu()
        {
            GameMaster.instance.ChangeGameState(GameMaster.GameState.LevelsMenu);
            AudioMaster.instance.ButtonClick();
        }

        public void OpenStartMenu()
        {
            GameMaster.instance.ChangeGameState(GameMaster.GameState.StartMenu);
            AudioMaster.instance.ButtonClick();
        }

        public void CloseTutorial()
        {
            // Steps through the tutorial messages: with three of them, currentMessage 1 advances
            // to 2, and at 2 the check 3 < 3 fails, so the tutorial's nextState is entered
            // instead.
            if (tutorCanvas.currentMessage + 1 < tutorCanvas.tutText.Length)
            {
                tutorCanvas.NextMessage();
            }
            else
                GameMaster.instance.ChangeGameState(tutorCanvas.nextState);
            AudioMaster.instance.ButtonClick();
        }

        public void NextLevel() // open next level
        {
            AudioMaster.instance.ButtonClick();
            // Rescue info is cleared before leaving so that respawn data doesn't carry into the
            // next level.
            RescueMaster.instance.respInfo.ClearInfo();
            // The index stops at the last level: with 5 levels and currentLevel 4, 5 < 5 fails, so
            // the last level and its tutorial load again.
            if (DataContainer.instance.currentLevel + 1 < DataContainer.instance.levelSettings.Length)
                DataContainer.instance.currentLevel++;
            //Starting level message
            string[] message = new string[] { DataContainer.instance.levelSettings[DataContainer.instance.currentLevel].tutorial };
            tutorCanvas.UpdateTutorText(message);

            GameMaster.instance.ChangeGameState(GameMaster.GameState.ShowAdStart);
        }

        public void Restart() // restart current level
        {
            AudioMaster.instance.ButtonClick();
            RescueMaster.instance.respInfo.ClearInfo();
            // Goes through ShowAd rather than ShowAdStart and leaves currentLevel unchanged.
            GameMaster.instance.ChangeGameState(GameMaster.GameState.ShowAd);
        }

        public void PauseOn()
        {
            AudioMaster.instance.ButtonClick();
            // Freezes scaled time; PauseOff sets it back to 1 and returns to Play.
            Time.timeScale = 0f;
            GameMaster.instance.ChangeGameState(GameMaster.GameState.Pause);
        }

        public void PauseOff()
        {
            AudioMaster.instance.ButtonClick();
            Time.timeScale = 1f;
            GameMaster.instance.ChangeGameState(GameMaster.GameState.Play);
        }

        public void UpdateWinScreen(int bonus)
        {
            AudioMaster.instance.ButtonClick();
            bonusText.text = bonus.ToString();

            // On the last level there is no next one: with 5 levels and currentLevel 4, 4 + 1 == 5
            // disables the button.
            if (DataContainer.instance.currentLevel + 1 == DataContainer.instance.levelSettings.Length)
                nextLevelButton.interactable = false;
            else
                nextLevelButton.interactable = true;
            GameMaster.instance.ChangeGameState(GameMaster.GameState.Win);
        }

        public void UpdateLoseScreen()
        {
            // Releases held inputs and recenters the wheel graphic so that no press or steering
            // angle carries over into a restart.
            foreach (var item in inputs)
            {
                item.pressing = false;
                item.input = 0;
            }
            steeringWheel.localRotation = Quaternion.identity;
            GameMaster.instance.ChangeGameState(GameMaster.GameState.Lose);
        }

        public void ToMainMenu() //open mainmenu
        {
            // Switches to the levels menu and hides the player's car.
            GameMaster.instance.ChangeGameState(GameMaster.GameState.LevelsMenu);
            GameMaster.instance.playerCarGO.SetActive(false);
        }

        public void ChangeGear(float val)
        {
            // Rounds the scrollbar value to pick the mode: 0.3 gives 0 (auto) and 0.7 gives 1
            // (reverse); Mathf.RoundToInt rounds 0.5 to the even 0.
            int valint = Mathf.RoundToInt(val);
            if (valint == 0) // auto
            {
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().changingGear = false;
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().automaticGear = true;
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().reverseGear = false;
            }
            else // reverse
            {
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().changingGear = false;
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().automaticGear = false;
                GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().reverseGear = true;
            }
        }

        public void LowGear()
        {
            // The buttons follow the flag's value from before GameMaster.LowGear() runs: with
            // lowGear true, Off is shown and On is hidden.
            if (GameMaster.instance.lowGear)
            {
                lowOnButton.SetActive(false);
                lowOffButton.SetActive(true);
            }
            else
            {
                lowOnButton.SetActive(true);
                lowOffButton.SetActive(false);
            }

            GameMaster.instance.LowGear();
        }

        public void DiffLock()
        {
            // Uses the same pattern as LowGear for the differential lock, reading the flag before
            // GameMaster.DiffLock() runs.
            if (GameMaster.instance.diffLock)
            {
                diffLockOnButton.SetActive(false);
                diffLockOffButton.SetActive(true);
            }
            else
            {
                diffLockOnButton.SetActive(true);
                diffLockOffButton.SetActive(false);
            }

            GameMaster.instance.DiffLock();
        }

        public void singleton()
        {
            // Keeps an existing instance and destroys this GameObject at once if another one is
            // already registered.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }
    }
}
