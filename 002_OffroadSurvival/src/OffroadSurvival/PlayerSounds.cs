/*
 * Plays the player's sounds through SoundManager, each clip paired with a volume set in the
 * Inspector. One-shots for attacks, misses, damage, death, the car door and footsteps are tied to
 * this transform. The attack clip is chosen from the weapon equipped in PlayerControl's inventory.
 * Freezing and heating loops are tracked by the ids SoundManager returns, so repeated on or off
 * requests start or stop each loop only once.
 */
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerSounds : MonoBehaviour 
    {
        [SerializeField] private float fistAttackSoundVolume = 1.0f;
        [SerializeField] private float mistAttackSoundVolume = 1.0f;
        [SerializeField] private float damageSoundVolume = 1.0f;
        [SerializeField] private float dieSoundVolume = 1.0f;
        [SerializeField] private float carDoorVolume = 1.0f;
        [SerializeField] private float freezingSoundVolume = 1.0f;
        [SerializeField] private WeatherBuffConfig weatherBuff;
        [SerializeField] private WeaponSounds[] weaponSounds;
        [SerializeField] private WalkSound[] walkSounds;
        [SerializeField] private AudioClip fistAttackSound;
        [SerializeField] private AudioClip missAttackSound;
        [SerializeField] private AudioClip damageSound;
        [SerializeField] private AudioClip dieSound;
        [SerializeField] private AudioClip carDoor;
        [SerializeField] private AudioClip freezingSound;
        [SerializeField] private float heatingSoundVolume;
        [SerializeField] private AudioClip heatingSound;
        private PlayerControl playerControl;
        private int walkSoundId = -1;
        /// <summary>
        /// -1 means no loop is playing; any other value is the id returned by
        /// SoundManager.PlaySound.
        /// </summary>
        private int freezeSoundId = -1;
        private int heatSoundId = -1;

        private void Awake()
        {
            playerControl = GetComponent<PlayerControl>();
        }

        public void PlayMissSound()
        {
            SoundManager.PlaySound(missAttackSound, mistAttackSoundVolume, false, transform);
        }
        
        public void PlayAttackSound()
        {
            EquipmentItem item = playerControl.Inventory.Equipment.FoundItem(EquipmentType.Weapon);
            // With nothing equipped, the lookup uses Kid as the name. If no weaponSounds entry
            // matches, the fist clip plays.
            EquipmentItemName itemName = EquipmentItemName.Kid;
            if (item != null)
            {
                itemName = item.EquipmentName;
            }
            int index = System.Array.FindIndex(weaponSounds, sound => sound.weaponName == itemName);
            if (index != -1)
            {
                // Weapon clips play at volume 1; no Inspector volume applies to them.
                SoundManager.PlaySound(weaponSounds[index].weaponSound, 1.0f, false, transform);
            }
            else
            {
                SoundManager.PlaySound(fistAttackSound, fistAttackSoundVolume, false, transform);
            }
        }

        public void PlayDamageSound()
        {
            SoundManager.PlaySound(damageSound, damageSoundVolume, false, transform);
        }

        public void PlayCarDoor()
        {
            SoundManager.PlaySound(carDoor, carDoorVolume, false, transform);
        }

        public void PlayDieSound()
        {
            SoundManager.PlaySound(dieSound, dieSoundVolume, false, transform);
        }

        public void PlayWalkSound(bool isLeftFood, LandscapeSurface surface)
        {
            // Every entry whose surface matches plays, so duplicates would sound together, and a
            // surface with no entry plays nothing.
            foreach (var sound in walkSounds)
            {
                if (sound.surface == surface)
                {
                    SoundManager.PlaySound(isLeftFood ? sound.walkSoundLeft : sound.walkSoundRight, sound.soundVolume, false, transform);
                }
            }
        }

        public void PlayerChangeTemperature(float newTemp)
        {
            // Temperatures below weatherBuff.minHeatTemp start the freezing loop; at or above it,
            // the loop stops.
            if (newTemp < weatherBuff.minHeatTemp)
            {
                SetFreezingSoundState(true);
            }
            else
            {
                SetFreezingSoundState(false);
            }
        }

        public void StopPlayerSounds()
        {
            // Stops only the freezing loop. The id is reset even when no Audio is found, so a
            // later freezing request starts a fresh loop.
            Audio ad = SoundManager.GetSoundAudio(freezeSoundId);
            if (ad != null)
            {
                ad.Stop();
            }
            freezeSoundId = -1;
        }

        private void SetFreezingSoundState(bool state)
        {
            if (state && freezeSoundId == -1)
            {
                // The freezing loop is given a null transform, while the heating loop below
                // follows this transform.
                freezeSoundId = SoundManager.PlaySound(freezingSound, freezingSoundVolume, true, null);
            }
            else if (!state && freezeSoundId != -1)
            {
                Audio ad = SoundManager.GetSoundAudio(freezeSoundId);
                ad.Stop();
                freezeSoundId = -1;
            }
        }

        public void SetHeatSoundState(bool state)
        {
            if(state && heatSoundId == -1)
            {
                heatSoundId = SoundManager.PlaySound(heatingSound, heatingSoundVolume, true, transform);
            }
            else if(!state && heatSoundId != -1)
            {
                Audio ad = SoundManager.GetSoundAudio(heatSoundId);
                ad.Stop();
                heatSoundId = -1;
            }
        }

    }   
}
