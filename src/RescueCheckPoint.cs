/*
 * A Player-tagged collider entering stores the car, trailer and cargo as the rescue point.
 */
using Assets.Source.Masters;
using UnityEngine;

public class RescueCheckPoint : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            RescueMaster.instance.AddPlayerPosition();
        }
    }
}
