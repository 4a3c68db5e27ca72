/*
 * Holds a spawn position and a rotation vector, set per instance.
 */
using UnityEngine;

public class LogsSpawnPoint : MonoBehaviour {
    public Vector3 spawnPos, spawnRot;
}
