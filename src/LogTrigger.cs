/*
 * Parents cargo to this trigger while it is inside, so it moves along, and hands it to the player
 * car's parent on exit.
 */
using Assets.Source.Masters;
using UnityEngine;

public class LogTrigger : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Cargo")
        {
            other.transform.parent = transform;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Cargo")
        {
            other.transform.parent = GameMaster.instance.playerCarGO.transform.parent;
        }
    }
}
