using Assets.Source.Masters;
using UnityEngine;

public class CraneMode : MonoBehaviour
{
    public GameObject playerCarGO;

    /// <summary>
    /// Runs each time crane mode is enabled; the car and trailer are frozen only when the truck is
    /// nearly stopped, below 0.4 speed.
    /// </summary>
    void OnEnable()
    {
        if (playerCarGO.GetComponent<RCCCarControllerV2>().speed < 0.4f)
        {
		    // Activating kinematic of the player car and the trailer
            GameMaster.instance.playerCarGO.GetComponent<Rigidbody>().isKinematic = true;
            GameMaster.instance.trailer.GetComponent<Rigidbody>().isKinematic = true;
        }
    }
}
