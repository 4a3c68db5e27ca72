/*
 * On enable, gives physics back to the player car and trailer, but only when the car is active and
 * almost stopped.
 */
using Assets.Source.Masters;
using UnityEngine;

public class DriveMode : MonoBehaviour
{
    public GameObject playerCarGO;

    void OnEnable()
    {
        // Below 0.4 the car counts as stopped; a moving car keeps its current kinematic state.
        if (GameMaster.instance.playerCarGO.activeSelf && playerCarGO.GetComponent<RCCCarControllerV2>().speed < 0.4f)
        {
		    // Deactivating kinematic of the player car and the trailer
            GameMaster.instance.playerCarGO.GetComponent<Rigidbody>().isKinematic = false;
            GameMaster.instance.trailer.GetComponent<Rigidbody>().isKinematic = false;
        }
    }
}
