using Assets.Source.DataControl.GameData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Rescue manager
namespace Assets.Source.Masters
{
    /// <summary>
    /// Keeps the checkpoint snapshot and runs the paid rescue popup that restores it.
    /// </summary>
    public class RescueMaster : MonoBehaviour, Utilities.ISingleton
    {
        public static RescueMaster instance;

        public GameObject rescuePopup;
        public Button callButton;
        public int rescuePrice = 200;

        // Get refs. for price text of the popup message
        public Text rescuePriceText;

		// Script to know the status of the respoint info
        public RespawnInfo respInfo = new RespawnInfo(false, Vector3.zero, Quaternion.identity, Vector3.zero, Quaternion.identity, new List<RespawnInfo.LogsInfo>());

		private void Awake()
		{
			// Awake always overwrites instance; the singleton method is a separate path that keeps
			// the first one.
			instance = this;
		}

		// Storing player position for "respoint command" when hit with wall or anything
		public void AddPlayerPosition()
        {
            // Storing logs content and cars
            #region Player Car Info         // Storing player car info
            var playerCarPos = GameMaster.instance.playerCarGO.transform.position;
            var playerCarRot = GameMaster.instance.playerCarGO.transform.rotation;

            // Storing trailer pos and rot
            respInfo.trailerPos = GameMaster.instance.trailer.transform.localPosition;
            respInfo.trailerRot = GameMaster.instance.trailer.transform.localRotation;

            // Storing player car pos and rot
            respInfo.playerPos = playerCarPos;
            respInfo.playerRot = playerCarRot;

            // canSpawn stays false until the first checkpoint, which keeps the call button
            // disabled.
            respInfo.canSpawn = true;

            var boxCol = GameMaster.instance.cargoSpawnPoint.GetComponent<BoxCollider>();
            // Box center sits on the cargo bed, up and behind the car pivot in the car's own axes,
            // so the offset turns with the truck.
            var centerPos = playerCarPos + playerCarRot * new Vector3(0, 1.918f, -1.872f);

            // The box is yawed 90 degrees from the car so it lines up with the cargo bed.
            var boxRotation = Quaternion.Euler(playerCarRot.eulerAngles.x, playerCarRot.eulerAngles.y+90f,
                                               playerCarRot.eulerAngles.z);

            // A zero distance makes this an overlap test at centerPos; every Cargo collider inside
            // is recorded.
            var hits = Physics.BoxCastAll(centerPos, boxCol.size * 0.5f, GameMaster.instance.playerCarGO.transform.forward,
                                          boxRotation, 0);

            foreach (var hit in hits)
            {
                if(hit.collider.tag == "Cargo")
                {
                    // The list is never cleared here, so each checkpoint appends again and a log
                    // can have several entries; the last one restored wins.
                    AddLog(hit.collider.transform.position, hit.collider.transform.rotation, hit.collider.gameObject);
                }
            }
            #endregion
        }

        public void AddLog(Vector3 pos, Quaternion rot, GameObject go)
        {
            respInfo.logsInfo.Add(new RespawnInfo.LogsInfo(go, pos, rot));
        }

        public void RespawnLog()
        {
            if(respInfo.logsInfo.Count > 0)
            {
                foreach(var log in respInfo.logsInfo)
                {
                    // Logs that are inactive or destroyed are skipped, though destroyed ones still
                    // stay in the list.
                    if(log.logGO && log.logGO.activeSelf)
                    {
                        log.logGO.transform.position = log.logPos;
                        log.logGO.transform.rotation = log.logRot;
                    }
                }
            }
        }

        // Puts the player car, trailer and logs back at the stored respawn point
        void RespawnPlayer()
        {
            // Neglect spawn request when can't spawn
            if (!respInfo.canSpawn)
            {
                // This does nothing when no checkpoint exists, but CallBtnClick still takes the
                // payment.
                return;
            }

		 	// Freeze the game while processing respoint command
            Time.timeScale = 0;

            // Gear, steering and the gearbox UI are reset so the truck does not drive off on
            // respawn.
            RCCCarControllerV2 rcc = GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>();
            rcc.currentGear = 0;
            rcc.changingGear = false;
            rcc.steerInput = 0;
            UIMaster.instance.gearBoxScrollbar.value = 0;

            // Resetting back player position and rotation
            rcc.transform.position = respInfo.playerPos;
            rcc.transform.rotation = respInfo.playerRot;
            // Stopped too, so it keeps no momentum from before the rescue
            rcc.GetComponent<Rigidbody>().velocity = Vector3.zero;

            // Resetting back trailer position and rotation
            GameMaster.instance.trailer.transform.localPosition = respInfo.trailerPos;
            GameMaster.instance.trailer.transform.localRotation = respInfo.trailerRot;
            GameMaster.instance.trailer.GetComponent<Rigidbody>().velocity = Vector3.zero;

            RespawnLog();

            // Unfreeze the game after the process is done
            Time.timeScale = 1;
        }

        public void ShowPopup()
        {
            // Button behavior
            if (DataContainer.instance.userCash >= rescuePrice && respInfo.canSpawn)
            {
                callButton.interactable = true;
            } else
            {
                callButton.interactable = false;
            }

            rescuePriceText.text = rescuePrice.ToString();

            // Shows the info popup
            rescuePopup.SetActive(true);

            // Freezes the game while the popup is active
            Time.timeScale = 0;
        }

        // Fires when the callButton is pressed
        public void CallBtnClick()
        {
            rescuePopup.SetActive(false);

            // Process the payment
            DataContainer.instance.userCash -= rescuePrice;

            // Respawn the player after payment
            RespawnPlayer();

            // Unfreeze the game after going back to the game scene
            Time.timeScale = 1;
        }

        // Fires when the cancelBtn is pressed
        public void CancelBtnClick()
        {
            rescuePopup.SetActive(false);

            // Unfreeze the game after going back to the game scene
            Time.timeScale = 1;
        }

        public class RespawnInfo
        {
            public bool canSpawn;
            public Vector3 playerPos;
            public Quaternion playerRot;
            public Vector3 trailerPos;
            public Quaternion trailerRot;
            /// <summary>
            /// This initializer is replaced by the list passed into the constructor.
            /// </summary>
            public List<LogsInfo> logsInfo = new List<LogsInfo>();

            public RespawnInfo(bool canSpawn, Vector3 playerPos, Quaternion playerRot, Vector3 trailerPos,
                               Quaternion trailerRot, List<LogsInfo> logsInfo)
            {
                this.canSpawn = canSpawn;
                this.playerPos = playerPos;
                this.playerRot = playerRot;
                this.trailerPos = trailerPos;
                this.trailerRot = trailerRot;
                this.logsInfo = logsInfo;
            }

            /// <summary>
            /// Resets to the state with no checkpoint, which disables rescue.
            /// </summary>
            public void ClearInfo()
            {
                canSpawn = false;
                playerPos = Vector3.zero;
                playerRot = Quaternion.identity;
                trailerPos = Vector3.zero;
                trailerRot = Quaternion.identity;
                logsInfo.Clear();
            }

            public class LogsInfo
            {
                public GameObject logGO;
                public Vector3 logPos;
                public Quaternion logRot;

                public LogsInfo(GameObject logGO, Vector3 logPos, Quaternion logRot)
                {
                    this.logGO = logGO;
                    this.logPos = logPos;
                    this.logRot = logRot;
                }
            }
        }

        #region SingletonImplementation
        /// <summary>
        /// The second instance destroys its whole GameObject, not just this component.
        /// </summary>
        public void singleton()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                DestroyImmediate(this.gameObject);
            }
        }
        #endregion
    }
}
