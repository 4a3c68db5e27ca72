using UnityEngine;

namespace Assets.Source.DataControl.Base
{
    // Main data
    public class BaseDataContainer : ScriptableObject
    {
        // Empty <===*
        public virtual void initializeContainer() { }
        public virtual void updateEditor() { }

        // Loads or saves the data of this sort of container
        public virtual void saveContainer() { }
        public virtual void loadContainer() { }

        // Creates a file if it's a new file (or if it doesn't find any save file)
        public virtual void createContainerData() { }
    }
}
