using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonMovement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    //Degsription: This script allows buttons to move like a real physical buttons

    /// <summary> represents how much button will move (-y)</summary>
    public Vector2 pressedOffset = new Vector2(0,-3);


    /// <summary>
    /// Presses shift the button by pressedOffset; release shifts it back by the same amount, so a
    /// down without a matching up leaves it offset.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) //shift on 'pressedOffset' offset on click
    {
        transform.position += (Vector3)pressedOffset;
    }

    public void OnPointerUp(PointerEventData eventData) //shift back to it's place on release
    {
        transform.position -= (Vector3)pressedOffset;
    }
}
