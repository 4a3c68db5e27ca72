/*
 * Destroys its own game object as soon as this component is disabled.
 */
using UnityEngine;

public class LogDestroy : MonoBehaviour {
    void OnDisable()
    {
        Destroy(gameObject);
    }
}
