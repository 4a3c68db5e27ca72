using Assets.Source.Masters;
using UnityEngine;

public class CarCollider : MonoBehaviour
{
    /// <summary>
    /// Every hit of the truck goes to GameMaster, which decides whether it counts as a crash.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        GameMaster.instance.AddCrash();
    }
}
