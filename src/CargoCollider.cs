using UnityEngine;
using Assets.Source.Masters;
using Assets.Source.DataControl.GameData;

public class CargoCollider : MonoBehaviour
{
    private void OnTriggerExit(Collider other)
    {
        #region //Temporary LOG-2 mechanics crutch
        // Cargo leaving this trigger counts as lost in campaign only, and is ignored while logs
        // are loading.
        if (other.tag == "Cargo")
        {
            if (GameMaster.instance.loadLogs)
                return;

            if (DataContainer.instance.gameMode == DataContainer.GameModes.CAMPAIGN)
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
