using UnityEngine;
using Assets.Source.Masters;
using Assets.Source.DataControl.GameData;

public class CargoCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        // While logs are loading, each log that reaches the cargo area counts.
        if (other.tag == "Cargo" && GameMaster.instance.loadLogs)
            GameMaster.instance.AddLog();
    }

    private void OnTriggerExit(Collider other)
    {
        #region //Temporary LOG-2 mechanics crutch
        // Cargo leaving this trigger counts as lost in career only; while logs are loading, it
        // takes back a loaded log.
        if (other.tag == "Cargo")
        {
            if (GameMaster.instance.loadLogs)
            {
                GameMaster.instance.RemoveLog();
                return;
            }

            if (DataContainer.instance.gameMode == DataContainer.GameModes.CAREER)
            {
                GameMaster.instance.CargoLost();
                // Only this component is removed, so cargo loss is reported at most once per
                // collider.
                Destroy(this);
            }
        }
        #endregion
    }
}
