// Stand-in for the RCC car-physics asset (not its code): a plain holder of the values the game's
// scripts set and read. It computes no physics; speed is set from outside (the example's drive command).
using UnityEngine;
using UnityEngine.EventSystems;

public class RCCCarControllerV2 : MonoBehaviour
{
    public float speed;
    public bool engineRunning;
    public bool canControl;
    public int currentGear;
    public bool changingGear;
    public float steerInput;
    public float engineTorque;
    public float brake;
    public float maxspeed;
    public bool automaticGear = true;
    public bool reverseGear;
    public bool diffLock;
    public bool steeringWheelControl;
    public bool useAccelerometerForSteer;

    public void KillOrStartEngine()
    {
        engineRunning = !engineRunning;
    }
}

public class RCCCamManager : MonoBehaviour
{
    // 0 is the default mode.
    public int cameraMode;

    public void DefaultCamera()
    {
        cameraMode = 0;
    }
}

// An on-screen pedal or arrow: pressing and input follow pointer down and up.
public class RCCUIController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool pressing;
    public float input;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressing = true;
        input = 1;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressing = false;
        input = 0;
    }
}
