/*
 * Runs one driving run for the player's car. StartGame clears leftover logs and cargo, resets the
 * car and spawns it either for a career level, using the DataContainer level settings, or for
 * freeride. While gameState is Play, Update polls the car each frame for rolling and runs the
 * time, ad and log-respawn countdowns. Public methods let other code report checkpoints, logs,
 * crashes and lost cargo. Win and lose outcomes go through ChangeGameState, which shows the result
 * screens once per state change and raises onGameStateChange. LowGear and DiffLock toggle offroad
 * settings on the car controller and remember what they overwrote.
 */
using Assets.Source.Audio;
using Assets.Source.DataControl.GameData;
using Assets.Source.Misc;
using Assets.Source.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Source.Masters
{
    /// <summary>
    /// Reached through the static instance; most steps fetch the car's RCCCarControllerV2 with
    /// GetComponent on each use rather than caching it.
    /// </summary>
    public class GameMaster : MonoBehaviour, ISingleton
    {
        [Header("Game Settings")]
        public float defaultEngineTorque = 3000;
        public float defaultBrakeTorque = 5000;
        /// <summary>
        /// Height in world units the car must lose, measured from the sampled oldPosY, for a
        /// counted crash in AddCrash to explode the car at once.
        /// </summary>
        public float fallDelta = 0.15f;
        /// <summary>
        /// A counted crash above this value of RCCCarControllerV2.speed explodes the car at once.
        /// </summary>
        public float crashSpeedLimit = 50;
        /// <summary>
        /// Seconds after a counted crash during which AddCrash ignores further reports, so contacts
        /// within that window count as one crash.
        /// </summary>
        public float crashTimeout = 1;
        /// <summary>
        /// Seconds between freeride log respawns; SpawnLogs reloads _spawnLogsTimer with it.
        /// </summary>
        public float freerideSpawnLogsTimeout = 300;

        [Header("Game Status")]
        public GameState gameState = GameState.Pause;

        /// <summary>
        /// Speed cap and torque that LowGear puts on the car while low gear is on.
        /// </summary>
        public float lgMaxSpeed = 15;
        public float lgTorque = 5000;

        [HideInInspector]
        public float grip = 1;

        public enum GameState
        {
            StartMenu,
            GameTutorial,
            LevelsMenu,
            Play,
            Pause,
            Win,
            Lose,
            LevelTutorial,
            ShowAd,
            StartLevel,
            ShowAdStart
        }

        /// <summary>
        /// Set by Awake; other code reaches this component through it.
        /// </summary>
        public static GameMaster instance;

        /// <summary>
        /// Level settings index these from 1 through startPointNum and finishPointNum. Freeride
        /// starts at index 4 and makes every point except 4 and 6 a finish.
        /// </summary>
        public Transform[] spawnPoints;
        public CheckPoint[] checkPoints;
        public GameObject playerCarGO;
        public GameObject explosionGO;
        [HideInInspector]
        public DataContainer.LevelSettings.CargoType cargoType;
        public Transform cargoSpawnPoint;

        public Transform[] freerideCargoSpawnPoints;

        public GameObject topCollider;
        public GameObject logsPrefab;
        public GameObject logFreeridePrefab;
        public GameObject barrelsPrefab;
        public GameObject trailer;
        public GameObject GearBoxButton;

        public bool countTime;
        /// <summary>
        /// Seconds left when countTime is true; Update counts it down in every Play frame, and the
        /// level is lost once it drops below zero.
        /// </summary>
        public float timer;
        /// <summary>
        /// Counted crashes in this run and the limit taken from level settings; reaching the limit
        /// in AddCrash explodes the car.
        /// </summary>
        public int crashCounter;
        public int crashLimit;
        /// <summary>
        /// The checkpoint or finish transform the player is heading to; set by SpawnCar and
        /// NextCheckPoint.
        /// </summary>
        public Transform target;

        /// <summary>
        /// Remaining debounce time for AddCrash; zero or below means the next crash is counted.
        /// </summary>
        private float _crashTimeout;
        /// <summary>
        /// Countdown to the next oldPosY sample, reloaded with fallTime.
        /// </summary>
        private float _fallTimer;
        private float oldPosY;
        private float fallTime = 0.2f;
        /// <summary>
        /// Set once the roll check has started ExplodeCar, so that check starts it only once per
        /// run; both spawn methods clear it.
        /// </summary>
        private bool carIsRolling;

        [Header("Offroad Settings")]
        public bool diffLock;
        public bool lowGear;
        /// <summary>
        /// Max speed and torque saved by LowGear when low gear turns on and restored when it turns
        /// off.
        /// </summary>
        private float defMaxSpeed;
        private float defTorque;

        public delegate void onGameMaster(GameState state);
        /// <summary>
        /// Raised by SendGameState after each real change of gameState made through
        /// ChangeGameState; ExplodeCar's direct switch to Pause does not raise it.
        /// </summary>
        public static event onGameMaster onGameStateChange;

        //logic for game elements and loading levels
        [HideInInspector]
        public bool enableCrashes;
        public bool loadLogs;
        /// <summary>
        /// Copied from the level settings in SpawnCar and set false in freeride; StartGame uses it
        /// to choose the crane button state and the Manipulator release.
        /// </summary>
        private bool enableCargo;
        private GameObject cargo;
        private float _spawnLogsTimer;
        /// <summary>
        /// Logs counted in this run; AddLog and RemoveLog adjust it and StartGame resets it.
        /// </summary>
        private int logsCount;

        [HideInInspector]
        public DataContainer.LevelSettings ls;
        private List<Transform> logsList = new List<Transform>();

        /// <summary>
        /// Freeride countdown to the next interstitial ad, reloaded with adTimer (240 seconds) when
        /// an ad is requested and on each freeride spawn.
        /// </summary>
        private float _adTime;
        private float adTimer = 240;

        /// <summary>
        /// Assigns the static instance without any check, so the last GameMaster to wake holds it.
        /// </summary>
        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            // Nothing below runs outside Play, including every countdown, so pausing or an
            // exploding car freezes all timers.
            if (gameState != GameState.Play)
            {
                return;
            }

            // The gear box button is shown only while the car is almost stopped, below a speed of
            // 0.4.
            if (playerCarGO.GetComponent<RCCCarControllerV2>().speed < 0.4f)
            {
                GearBoxButton.SetActive(true);
            }
            else
            {
                GearBoxButton.SetActive(false);
            }

            // Restarts a stopped engine in every Play frame, so the engine cannot stay off during
            // play.
            if (!playerCarGO.GetComponent<RCCCarControllerV2>().engineRunning)
            {
                playerCarGO.GetComponent<RCCCarControllerV2>().KillOrStartEngine();
            }


            _spawnLogsTimer -= Time.deltaTime;

            // Freeride only: logs respawn each time the timer set by SpawnLogs runs out.
            if (_spawnLogsTimer < 0 && DataContainer.instance.gameMode == DataContainer.GameModes.FREERIDE)
            {
                SpawnLogs();
            }

            // The check runs before the decrement below, so with _adTime at 0.1 and a 0.2 second
            // frame, the ad is requested on the following frame.
            if (_adTime < 0 && DataContainer.instance.gameMode == DataContainer.GameModes.FREERIDE)
            {
                MenuMaster.instance.adMobMan.showInterstitialAd = true;
                _adTime = adTimer;
            }

            // All four timers run down in every mode; only their checks depend on the mode or on
            // countTime.
            _adTime -= Time.deltaTime;
            _crashTimeout -= Time.deltaTime;
            timer -= Time.deltaTime;
            _fallTimer -= Time.deltaTime;

            if (countTime && timer < 0)
            {
                ChangeGameState(GameState.Lose);
                Time.timeScale = 0;
            }

            // Samples the car's height every fallTime seconds; AddCrash measures a fall against
            // this last sample.
            if (_fallTimer < 0)
            {
                oldPosY = playerCarGO.transform.position.y;
                _fallTimer = fallTime;
            }

            // Unity reports eulerAngles.z from 0 to 360, so the range 60 to 300 means a roll of
            // more than 60 degrees either way: a tilt of -70 reads as 290 and counts, while -50
            // reads as 310 and does not. Career only.
            if (playerCarGO.transform.rotation.eulerAngles.z > 60 && playerCarGO.transform.rotation.eulerAngles.z < 300 && !carIsRolling && DataContainer.instance.gameMode == DataContainer.GameModes.CAREER)
            {
                carIsRolling = true;
                StartCoroutine(ExplodeCar());
            }
        }

        /// <summary>
        /// Resets and starts a run. Leftover logs and Cargo-tagged objects are destroyed first. The
        /// car is then hidden and reset, spawned for the current game mode and upgraded. Physics is
        /// switched back on last.
        /// </summary>
        public void StartGame()
        {
            var logs = FindObjectsOfType<Log>();
            foreach (var log  in logs)
            {
                Destroy(log.gameObject);
            }

            var oldLogs = FindObjectsOfType<LogDestroy>();
            foreach (var log in oldLogs)
            {
                Destroy(log.gameObject);
                Debug.Log("askljhfdkajchnclkjcsdkbchjkckjlM,;L");
            }

            GameObject[] cargos = GameObject.FindGameObjectsWithTag("Cargo");
            foreach(GameObject crg in cargos)
            {
                Destroy(crg);
                Debug.Log(" Fdfddddddd");
            }

            logsCount = 0;
            RescueMaster.instance.respInfo.ClearInfo();

            // Time stands still while the scene is rebuilt and is set back to 1 once the car and
            // UI are ready.
            Time.timeScale = 0;
            ChangeGameState(GameState.Play);

            // Removes the FinishContainer markers, putting each arrow back at its stored defPos
            // and hiding it; both spawn paths add fresh markers afterwards.
            foreach (Transform t in spawnPoints)
            {
                if (t.gameObject.GetComponent<FinishContainer>())
                {
                    t.gameObject.GetComponent<FinishContainer>().arrow.transform.position = t.gameObject.GetComponent<FinishContainer>().defPos;
                    t.gameObject.GetComponent<FinishContainer>().arrow.SetActive(false);
                    Destroy(t.gameObject.GetComponent<FinishContainer>());
                }
            }

            // The CargoCollider of the previous run goes too, or a restart would count cargo twice.
            if (cargoSpawnPoint.GetComponent<CargoCollider>())
            {
                Destroy(cargoSpawnPoint.GetComponent<CargoCollider>());
            }

            // The car stays inactive until the spawn method has moved it to its start point and
            // activated it again.
            playerCarGO.SetActive(false);
            playerCarGO.GetComponent<RCCCarControllerV2>().currentGear = 0;
            playerCarGO.GetComponent<RCCCarControllerV2>().changingGear = false;
            playerCarGO.GetComponent<RCCCarControllerV2>().steerInput = 0;
            if (DataContainer.instance.gameMode == DataContainer.GameModes.CAREER)
            {
                SpawnCar();
            }
            else
            {
                SpawnCarFreeride();
            }

            // Runs after spawning, so the torque values set here replace those left on the car by
            // the last run.
            UpdateCarUpgrades();
            
            // With cargo, the manipulator is only raised and the crane button hidden; without
            // cargo, everything is released and the button shown.
            if (enableCargo)
            {
                playerCarGO.GetComponent<Manipulator>().ReleaseUp();
                UIMaster.instance.craneButton.SetActive(false);
            }
            else
            {
                playerCarGO.GetComponent<Manipulator>().ReleaseAll();
                UIMaster.instance.craneButton.SetActive(true);
            }

            UIMaster.instance.gearBoxScrollbar.value = 0;
            Time.timeScale = 1;

            playerCarGO.GetComponent<Rigidbody>().isKinematic = false;
            trailer.GetComponent<Rigidbody>().isKinematic = false;
        }

        /// <summary>
        /// Switches the trailer's interpolation off from one to three seconds after start, then
        /// back to Interpolate.
        /// </summary>
        IEnumerator FixInterpolation()
        {
            yield return new WaitForSeconds(1);
            trailer.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
            yield return new WaitForSeconds(2);
            trailer.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
        }

        /// <summary>
        /// Example: with defaultEngineTorque 3000 and engine level 4, torque is 3000 + 4 * 3000 /
        /// 20 = 3600. Brakes work the same way on defaultBrakeTorque, and tire level 5 gives a grip
        /// of 0.95.
        /// </summary>
        private void UpdateCarUpgrades()
        {
            var carCont = playerCarGO.GetComponent<RCCCarControllerV2>();

            int tiresUpg = DataContainer.instance.upgradesData.tires;
            int brakesUpg = DataContainer.instance.upgradesData.brakes;
            int engineUpg = DataContainer.instance.upgradesData.engine;

            carCont.engineTorque = defaultEngineTorque + engineUpg * defaultEngineTorque / 20;
            carCont.brake = defaultBrakeTorque + brakesUpg * defaultBrakeTorque / 20;
            grip = 0.9f + 0.01f * tiresUpg;
        }

        /// <summary>
        /// Sets up freeride with no cargo, crashes or time limit. The trailer goes back behind the
        /// car, the car goes to spawn point 4, every checkpoint is hidden and logs are spawned.
        /// </summary>
        private void SpawnCarFreeride()
        {
            _adTime = adTimer;
            // Stops coroutines left from the last run, such as a pending ExplodeCar, LostCargo or
            // SpawnCargo.
            StopAllCoroutines();
            enableCargo = false;
            enableCrashes = false;
            countTime = false;
            explosionGO.SetActive(false);
            trailer.transform.localPosition = new Vector3(0, 0, -6.09f);
            trailer.transform.localRotation = Quaternion.identity;

            if (cargo)
            {
                Destroy(cargo);
            }

            // Destroy takes effect at the end of the frame, so childCount and the child indices
            // stay fixed while the loop runs.
            if (cargoSpawnPoint.childCount > 0)
            {
                for (int i = 0; i < cargoSpawnPoint.childCount; i++)
                {
                    Destroy(cargoSpawnPoint.GetChild(i).gameObject);
                }
            }

            if (topCollider.activeSelf)
            {
                topCollider.SetActive(false);
            }

            // StartGame removes these FinishContainers again on the next start.
            for (int i = 0; i < spawnPoints.Length; i++)
            {
                if (i != 4 && i != 6)
                {
                    spawnPoints[i].gameObject.AddComponent(typeof(FinishContainer));
                }
            }

            Transform sp = spawnPoints[4];
            playerCarGO.transform.position = sp.position;
            playerCarGO.transform.rotation = sp.rotation;
            playerCarGO.SetActive(true);

            foreach (CheckPoint cp in checkPoints)
            {
                cp.gameObject.SetActive(false);
            }

            _crashTimeout = 0;
            playerCarGO.GetComponent<RCCCarControllerV2>().canControl = true;

            carIsRolling = false;

            SpawnLogs();
        }

        /// <summary>
        /// Sets up a career level from levelSettings[currentLevel]. It copies the level's flags and
        /// places the car at its start point. It then sets either a log goal or a checkpoint route
        /// to a finish point, and loads the crash and time limits.
        /// </summary>
        private void SpawnCar()
        {
            StopAllCoroutines();

            ls = DataContainer.instance.levelSettings[DataContainer.instance.currentLevel];

            enableCargo = ls.enableCargo;
            enableCrashes = ls.enableCrashes;
            loadLogs = ls.loadLogs;

            if (DataContainer.instance.gameMode == DataContainer.GameModes.FREERIDE)
            {
                loadLogs = false;
            }

            trailer.transform.localPosition = new Vector3(0, 0, -6.09f);
            trailer.transform.localRotation = Quaternion.identity;

            if (cargo)
            {
                Destroy(cargo);
            }

            if (cargoSpawnPoint.childCount > 0)
            {
                for(int i = 0; i < cargoSpawnPoint.childCount; i++)
                {
                    Destroy(cargoSpawnPoint.GetChild(i).gameObject);
                }
            }

            // startPointNum counts from 1: a value of 1 selects spawnPoints[0].
            Transform sp = spawnPoints[ls.startPointNum - 1];

            explosionGO.SetActive(false);
            playerCarGO.transform.position = sp.position;
            playerCarGO.transform.rotation = sp.rotation;
            playerCarGO.SetActive(true);

            //spawning special by mode
            if (loadLogs)
            {
                // Log levels add a CargoCollider to the cargo spawn point and hide every
                // checkpoint; other levels get a finish marker and a checkpoint route.
                SpawnLogs();
                cargoSpawnPoint.gameObject.AddComponent(typeof(CargoCollider));

                foreach (CheckPoint cp in checkPoints)
                {
                    cp.gameObject.SetActive(false);
                }
            }
            else
            {
                // finishPointNum also counts from 1; finishTransform becomes the target after the
                // last checkpoint of the route.
                finishTransform = spawnPoints[ls.finishPointNum - 1];
                finishTransform.gameObject.AddComponent(typeof(FinishContainer));

                foreach (CheckPoint cp in checkPoints)
                {
                    cp.gameObject.SetActive(false);

                    // Only the first checkpoint of the level's route is turned on; NextCheckPoint
                    // activates the rest in order.
                    if (cp.ind == ls.checkPoints[0])
                    {
                        target = cp.transform;
                        cp.gameObject.SetActive(true);
                    }
                }
            }

            crashLimit = ls.crashCount;
            // A timeLimit of 0 or less turns the countdown off; the timer is still loaded but
            // never checked.
            countTime = ls.timeLimit > 0;
            timer = ls.timeLimit;

            crashCounter = 0;
            _crashTimeout = 0;

            UIMaster.instance.CountCrashes(0, crashLimit);
            playerCarGO.GetComponent<RCCCarControllerV2>().canControl = true;

            if (!playerCarGO.GetComponent<RCCCarControllerV2>().engineRunning)
            {
                playerCarGO.GetComponent<RCCCarControllerV2>().KillOrStartEngine();
            }

            carIsRolling = false;

            // topCollider is on while cargo spawns; DisableTopCollider switches it off one second
            // after the cargo appears.
            if (enableCargo)
            {
                topCollider.SetActive(true);
                StartCoroutine(SpawnCargo());
            }
            else
            {
                topCollider.SetActive(false);
            }
        }

        IEnumerator DisableTopCollider()
        {
            yield return new WaitForSeconds(1);
            topCollider.SetActive(false);
        }

        /// <summary>
        /// Reloads the respawn timer. Then, at each freeride spawn point, it removes Cargo-tagged
        /// objects in the point's box and places one logFreeridePrefab.
        /// </summary>
        private void SpawnLogs()
        {
            _spawnLogsTimer = freerideSpawnLogsTimeout;

            foreach (Transform sp in freerideCargoSpawnPoints)
            {
                BoxCollider boxCol = sp.GetComponent<BoxCollider>();
                // A zero-distance cast returns the colliders that overlap the box at the spawn
                // point.
                RaycastHit[] hits = Physics.BoxCastAll(sp.position, boxCol.size * 0.5f, sp.forward, sp.rotation, 0);
                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.tag == "Cargo")
                    {
                        Destroy(hit.collider.gameObject);
                    }
                }

                Vector3 spawnPos = sp.GetComponent<LogsSpawnPoint>().spawnPos;
                Vector3 spawnRot = sp.GetComponent<LogsSpawnPoint>().spawnRot;
                GameObject log = Instantiate(logFreeridePrefab, sp.position, sp.rotation);
                // Parenting to the spawn point first makes spawnPos and spawnRot local offsets;
                // the final reparent to the point's grandparent keeps the resulting world pose.
                log.transform.parent = sp;
                log.transform.localPosition = spawnPos;
                log.transform.localEulerAngles = spawnRot;
                log.transform.parent = sp.parent.parent;
            }
        }

        /// <summary>
        /// Clears each point the same way as SpawnLogs, then waits 0.3 seconds and drops ten logs
        /// at the point's own position and rotation.
        /// </summary>
        IEnumerator SpawnLogsFreeride()
        {
            foreach (Transform sp in freerideCargoSpawnPoints)
            {
                BoxCollider boxCol = sp.GetComponent<BoxCollider>();
                RaycastHit[] hits = Physics.BoxCastAll(sp.position, boxCol.size * 0.5f, sp.forward, sp.rotation, 0);
                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.tag == "Cargo")
                    {
                        Destroy(hit.collider.gameObject);
                    }
                }

                yield return new WaitForSeconds(0.3f);
                for (int i = 0; i < 10; i ++)
                {
                    Instantiate(logFreeridePrefab, sp.position, sp.rotation);
                }
            }
        }

        /// <summary>
        /// Waits one second, then creates the level's cargo type as a child of cargoSpawnPoint,
        /// starts DisableTopCollider and adds the CargoCollider.
        /// </summary>
        IEnumerator SpawnCargo()
        {
            yield return new WaitForSeconds(1);

            cargoType = ls.cargoType;
            if (cargoType == DataContainer.LevelSettings.CargoType.LOGS)
            {
                cargo = Instantiate(logsPrefab, cargoSpawnPoint.position, cargoSpawnPoint.rotation);
            }
            else if (cargoType == DataContainer.LevelSettings.CargoType.BARRELS)
            {
                cargo = Instantiate(barrelsPrefab, cargoSpawnPoint.position, cargoSpawnPoint.rotation);
            }
            cargo.transform.parent = cargoSpawnPoint;

            StartCoroutine(DisableTopCollider());

            cargoSpawnPoint.gameObject.AddComponent(typeof(CargoCollider));
        }

        private Transform finishTransform;

        /// <summary>
        /// Finds the reached checkpoint in the level route. For route {3, 7, 2}, reaching 7
        /// activates checkpoint 2 as the target, and reaching 2 makes the finish the target.
        /// </summary>
        public void NextCheckPoint(CheckPoint oldCP)
        {
            oldCP.gameObject.SetActive(false);

            for (int i = 0; i < ls.checkPoints.Length; i++)
            {
                if (ls.checkPoints[i] == oldCP.ind)
                {
                    if (i + 1 != ls.checkPoints.Length)
                    {
                        foreach (CheckPoint cp in checkPoints)
                        {
                            if (cp.ind == ls.checkPoints[i + 1])
                            {
                                target = cp.transform;
                                cp.gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        target = finishTransform;
                    }
                }
            }
        }

        /// <summary>
        /// When logsCount reaches the level's logsCount, LogsWin starts. A later call starts
        /// another LogsWin, but ChangeGameState ignores a repeated Win.
        /// </summary>
        public void AddLog()
        {
            logsCount++;

            if (logsCount >= ls.logsCount)
            {
                StartCoroutine(LogsWin());
            }
        }

        /// <summary>
        /// Clamped, so a removal with no counted logs leaves the count at 0.
        /// </summary>
        public void RemoveLog()
        {
            logsCount--;
            if(logsCount < 0)
            {
                logsCount = 0;
            }
        }

        /// <summary>
        /// The CargoCollider is removed at once; Win follows one second later.
        /// </summary>
        IEnumerator LogsWin()
        {
            Destroy(cargoSpawnPoint.GetComponent<CargoCollider>());
            yield return new WaitForSeconds(1);
            ChangeGameState(GameState.Win);
        }

        /// <summary>
        /// Ignored during the crash timeout and when crashes are off. Each counted crash updates
        /// the UI and explodes the car if the limit is reached, the car fell at least fallDelta
        /// since the last height sample, or speed is above crashSpeedLimit. For example, oldPosY 10
        /// and height 9.8 give a fall of 0.2, which is at least 0.15.
        /// </summary>
        public void AddCrash()
        {
            if (_crashTimeout > 0 || !enableCrashes)
            {
                return;
            }

            _crashTimeout = crashTimeout;

            crashCounter++;
            UIMaster.instance.CountCrashes(crashCounter, crashLimit);
            float fallDistance = oldPosY - playerCarGO.transform.position.y;
            if (crashCounter >= crashLimit || fallDistance >= fallDelta || playerCarGO.GetComponent<RCCCarControllerV2>().speed > crashSpeedLimit)
            {
                if (gameState == GameState.Play)
                {
                    StartCoroutine(ExplodeCar());
                }
            }
        }

        /// <summary>
        /// Acts only during Play, so cargo lost after an explosion has set Pause does not start a
        /// second loss.
        /// </summary>
        public void CargoLost()
        {
            if (gameState == GameState.Play)
            {
                StartCoroutine(LostCargo());
            }
        }

        IEnumerator LostCargo()
        {
            yield return new WaitForSeconds(0.7f);
            ChangeGameState(GameState.Lose);
        }

        /// <summary>
        /// Marks the current level Clear and opens the next level only if it exists and is still
        /// Close; with 10 levels, index 9 opens none. Then it pays the bonus, saves and clears the
        /// respawn info.
        /// </summary>
        void WinCareer()
        {
            playerCarGO.SetActive(false);

            DataContainer.instance.levelSettings[DataContainer.instance.currentLevel].state = DataContainer.LevelSettings.LevelState.Clear;

            if (DataContainer.instance.currentLevel < DataContainer.instance.levelSettings.Length - 1 && DataContainer.instance.levelSettings[DataContainer.instance.currentLevel + 1].state == DataContainer.LevelSettings.LevelState.Close)
            {
                DataContainer.instance.levelSettings[DataContainer.instance.currentLevel + 1].state = DataContainer.LevelSettings.LevelState.Open;
            }

            DataContainer.instance.userCash += ls.bonus;
            UIMaster.instance.UpdateWinScreen(ls.bonus);
            DataContainer.instance.saveContainer();
            AudioMaster.instance.PlayLevelComplete();
            RescueMaster.instance.respInfo.ClearInfo();
        }

        /// <summary>
        /// Resets the camera, hides the car, shows the lose screen and freezes time; StartGame sets
        /// timeScale back to 1.
        /// </summary>
        void Lose()
        {
            Camera.main.GetComponent<RCCCamManager>().DefaultCamera();
            playerCarGO.SetActive(false);
            AudioMaster.instance.PlayLevelFailed();
            UIMaster.instance.UpdateLoseScreen();
            RescueMaster.instance.respInfo.ClearInfo();
            Time.timeScale = 0;
        }

        /// <summary>
        /// A request for the current state does nothing, so Win and Lose handling runs once per
        /// change; listeners hear about the state after that handling.
        /// </summary>
        public void ChangeGameState(GameState state)
        {
            if(gameState != state)
            {
                gameState = state;

                if(state == GameState.Win)
                {
                    Camera.main.GetComponent<RCCCamManager>().DefaultCamera();
                    WinCareer();
                }

                if(state == GameState.Lose)
                {
                    Lose();
                }

                SendGameState(state);
            }
        }

        /// <summary>
        /// Toggle. Turning it on saves the current maxspeed and torque, puts the car in gear 0
        /// unless it is reversing, and switches to manual gearing with lgTorque and lgMaxSpeed.
        /// Turning it off restores the saved values and automatic gearing.
        /// </summary>
        public void LowGear()
        {
            var carCont = playerCarGO.GetComponent<RCCCarControllerV2>();
            if (lowGear)
            {
                carCont.automaticGear = true;
                carCont.engineTorque = defTorque;
                carCont.maxspeed = defMaxSpeed;
                lowGear = false;
            }
            else
            {
                defMaxSpeed = carCont.maxspeed;
                defTorque = carCont.engineTorque;
                if (!carCont.reverseGear)
                {
                    carCont.currentGear = 0;
                }
                carCont.automaticGear = false;
                carCont.engineTorque = lgTorque;
                carCont.maxspeed = lgMaxSpeed;
                lowGear = true;
            }

        }

        /// <summary>
        /// Toggle that copies its flag onto the controller's diffLock; locking also switches to
        /// manual gearing, and unlocking switches back to automatic.
        /// </summary>
        public void DiffLock()
        {
            var carCont = playerCarGO.GetComponent<RCCCarControllerV2>();
            if (diffLock)
            {
                carCont.automaticGear = true;
                carCont.diffLock = false;
                diffLock = false;
            }
            else
            {
                carCont.automaticGear = false;
                carCont.diffLock = true;
                diffLock = true;
            }
        }

        /// <summary>
        /// Logs a warning instead of raising the event when nothing has subscribed.
        /// </summary>
        void SendGameState(GameState state)
        {
            if (onGameStateChange != null)
            {
                onGameStateChange(state);
            }
            else
            {
                Debug.LogWarning("No listeners found for event 'onGameStateChange'");
            }
        }

        /// <summary>
        /// Sets Pause directly, without notifying listeners, so Update and the Play checks in
        /// AddCrash and CargoLost stop at once. The level is lost 0.7 seconds after the explosion
        /// appears.
        /// </summary>
        IEnumerator ExplodeCar()
        {
            gameState = GameState.Pause;
            explosionGO.SetActive(true);
            yield return new WaitForSeconds(0.7f);
            ChangeGameState(GameState.Lose);
        }

        /// <summary>
        /// Keeps the first registered instance and immediately destroys the game object of any
        /// later one.
        /// </summary>
        public void singleton()
        {
            if (instance == null)
                instance = this;
            else
                DestroyImmediate(this.gameObject);
        }
    }
}
