/*
 * Gives the game one shared set of five AudioSources behind play and stop methods. Awake publishes
 * the component as the static instance, so callers must come after it.
 */
using UnityEngine;

namespace Assets.Source.Audio
{
    /// <summary>
    /// Holds the game's sounds; other scripts reach it through the static instance.
    /// </summary>
    public class AudioMaster : MonoBehaviour
    {
        public static AudioMaster instance;

        public AudioSource levelBG;
        public AudioSource levelComplete;
        public AudioSource levelFailed;
        public AudioSource gearShift;
        public AudioSource buttonClick;

        void Awake()
        {
            // Each Awake overwrites instance, so with several AudioMasters the last to wake is
            // used.
            instance = this;
        }

        public void PlayLevelBG()
        {
            levelBG.Play();
        }

        public void StopPlaying()
        {
            // Stops all five sources, so each must be assigned.
            foreach (var source in new[] { levelBG, levelComplete, levelFailed, gearShift, buttonClick })
            {
                source.Stop();
            }
        }

        public void PlayLevelComplete()
        {
            levelComplete.Play();
        }

        public void PlayLevelFailed()
        {
            levelFailed.Play();
        }

        public void GearShift()
        {
            gearShift.Play();
        }

        public void ButtonClick()
        {
            buttonClick.Play();
        }
    }
}
