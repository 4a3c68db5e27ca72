using UnityEngine;

namespace Assets.Source.Misc
{
    /// <summary>
    /// Marks a log, so a new start can find and clear the old ones.
    /// </summary>
    public class Log : MonoBehaviour
    {
    }
}
