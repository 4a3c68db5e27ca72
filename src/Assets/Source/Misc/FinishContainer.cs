using Assets.Source.DataControl.GameData;
using Assets.Source.Masters;
using UnityEngine;

namespace Assets.Source.Misc
{
    /// <summary>
    /// Added at run time to a spawn point that is a finish. The spawn point's first child is its
    /// arrow, shown while this is there.
    /// </summary>
    public class FinishContainer : MonoBehaviour
    {
        public GameObject arrow;
        public Vector3 defPos;

        void Awake()
        {
            arrow = transform.GetChild(0).gameObject;
            defPos = arrow.transform.position;
            arrow.SetActive(true);
        }

        // In career, reaching the finish once it is the target (all checkpoints passed) wins.
        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player" && DataContainer.instance.gameMode == DataContainer.GameModes.CAREER && GameMaster.instance.target == transform)
            {
                GameMaster.instance.ChangeGameState(GameMaster.GameState.Win);
            }
        }
    }
}
