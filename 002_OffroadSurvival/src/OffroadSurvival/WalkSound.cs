/*
 * Serializable step sounds for one surface: separate left and right clips plus one shared volume.
 */
using UnityEngine;

namespace OffroadSurvival
{
    [System.Serializable]
    public struct WalkSound
    {
        //------------Public Fields------------
        public LandscapeSurface surface;
        public AudioClip walkSoundLeft;
        public AudioClip walkSoundRight;
        public float soundVolume;
    }
}
