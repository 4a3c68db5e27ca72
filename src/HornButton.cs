/*
 * Plays the horn for as long as the button is held: pointer events only set a flag, and Update
 * starts or stops the sound from it each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HornButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    Button hornBtn;
    AudioSource hornSound;
    bool playSound;

    void OnEnable()
    {
        playSound = false;
        hornSound = GetComponent<AudioSource>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        playSound = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        playSound = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (playSound)
        {
            // The isPlaying check keeps Play from restarting the clip every frame.
            if (!hornSound.isPlaying)
            {
                hornSound.Play();
            }
        }
        else
        {
            hornSound.Stop();
        }
    }
}
