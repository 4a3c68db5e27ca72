using Assets.Source.Masters;
using UnityEngine;

namespace Assets.Source.Misc
{
    /// <summary>
    /// A route trigger; ind is its number in the levels' checkpoint order.
    /// </summary>
    public class CheckPoint : MonoBehaviour
    {
        public int ind;

        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player")
            {
                GameMaster.instance.NextCheckPoint(this);
            }
        }
    }
}
