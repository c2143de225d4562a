/*
 * Serializable entry linking an EquipmentItemName to one audio clip and that clip's volume.
 */
using UnityEngine;

namespace OffroadSurvival
{
    [System.Serializable]
    public struct WeaponSounds
    {
        //------------Public Fields------------
        public EquipmentItemName weaponName;
        public AudioClip weaponSound;
        public float weaponSoundVolume;
    }
}
