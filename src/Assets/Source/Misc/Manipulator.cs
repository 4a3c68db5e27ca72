using UnityEngine;

namespace Assets.Source.Misc
{
    /// <summary>
    /// The truck's crane. The grabber at its end holds the logs it picked up as its children.
    /// </summary>
    public class Manipulator : MonoBehaviour
    {
        public LogTrigger grabber;
        public Transform[] craneParts;
        private Quaternion[] foldedRotations;

        void Awake()
        {
            foldedRotations = new Quaternion[craneParts.Length];
            for (int i = 0; i < craneParts.Length; i++)
            {
                foldedRotations[i] = craneParts[i].localRotation;
            }
        }

        /// <summary>
        /// Drops every held log back under the car's parent, as LogTrigger.OnTriggerExit does.
        /// </summary>
        public void ReleaseAll()
        {
            for (int i = grabber.transform.childCount - 1; i >= 0; i--)
            {
                Transform log = grabber.transform.GetChild(i);
                if (log.tag == "Cargo")
                {
                    log.parent = transform.parent;
                }
            }
        }

        /// <summary>
        /// Drops the logs and folds the crane back into its pose at Awake.
        /// </summary>
        public void ReleaseUp()
        {
            ReleaseAll();
            for (int i = 0; i < craneParts.Length; i++)
            {
                craneParts[i].localRotation = foldedRotations[i];
            }
        }
    }
}
