/*
 * Plays an enemy's sounds through SoundManager at its transform. Attack, damage and die sounds are
 * one-shots, and aggro is a single looping sound. Idle is either a looping first clip or clips
 * played one after another at a randomized interval. Looping and idle sounds are tracked by the id
 * PlaySound returns, with -1 meaning none, so they can be stopped later through GetSoundAudio.
 * StopEnemySounds ends everything this component keeps running.
 */
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    public class EnemySounds : MonoBehaviour
    {
        [SerializeField] private AudioClip attackSound = default;
        [SerializeField] private AudioClip damageSound = default;
        [SerializeField] private AudioClip dieSound = default;
        [SerializeField] private AudioClip aggroSound = default;
        [SerializeField] private AudioClip[] idleSounds = default;
        [SerializeField] private bool idleLoop = default;
        [SerializeField] private float idleStartInterval = default;

        [SerializeField] private float attackSoundVolume = 1;
        [SerializeField] private float damageSoundVolume = 1;
        [SerializeField] private float dieSoundVolume = 1;
        [SerializeField] private float aggroSoundVolume = 1;
        [SerializeField] private float idleSoundVolume = 1;

        private int idleSoundIndex;
        private float lastIdleStartTime;

        private int idleSoundId = -1;
        private int aggroSoundId = -1;

        private void Awake()
        {
        }

        public void PlayAttackSound()
        {
            SoundManager.PlaySound(attackSound, attackSoundVolume, false, transform);
        }

        public void PlayDamageSound()
        {
            SoundManager.PlaySound(damageSound, damageSoundVolume, false, transform);
        }

        public void PlayDieSound()
        {
            SoundManager.PlaySound(dieSound, dieSoundVolume, false, transform);
        }

        public void SetAggroState(bool state)
        {
            // The id check keeps repeated SetAggroState(true) calls from stacking loops. Passing
            // false stops the loop and frees the id even if the audio is already gone.
            if (state && aggroSoundId == -1 && aggroSound != null)
            {
                aggroSoundId = SoundManager.PlaySound(aggroSound, aggroSoundVolume, true, transform);
            }
            else if (!state && aggroSoundId != -1)
            {
                Audio aggroSound = SoundManager.GetSoundAudio(aggroSoundId);
                aggroSound?.Stop();

                aggroSoundId = -1;
            }
        }

        public void SetIdleState(bool state)
        {
            if (idleLoop)
            {
                if (state && idleSoundId == -1 && idleSounds.Length > 0)
                {
                    idleSoundId = SoundManager.PlaySound(idleSounds[0], idleSoundVolume, true, transform);
                }
                else if (!state && idleSoundId != -1)
                {
                    Audio idleSound = SoundManager.GetSoundAudio(idleSoundId);
                    idleSound?.Stop();

                    idleSoundId = -1;
                }
            }
            else
            {
                CancelInvoke(nameof(NextIdleSound));

                if (state)
                {
                    // The interval is drawn once per call, within 40% of idleStartInterval: with
                    // 10 s it lies between 6 and 14 s and then stays fixed. The first clip plays
                    // at once, and the CancelInvoke above keeps a second schedule from running
                    // alongside.
                    InvokeRepeating(nameof(NextIdleSound), 0, Random.Range(idleStartInterval - idleStartInterval * 0.4f, idleStartInterval + idleStartInterval * 0.4f));
                }
            }
        }

        private void NextIdleSound()
        {
            StopCurrentIdle();

            // The index moves before playing, so from its start value of 0 the first clip heard is
            // idleSounds[1]. With a single clip it wraps straight back to 0.
            idleSoundIndex++;
            if (idleSoundIndex >= idleSounds.Length)
            {
                idleSoundIndex = 0;
            }

            idleSoundId = SoundManager.PlaySound(idleSounds[idleSoundIndex], idleSoundVolume, false, transform);
        }

        private void StopCurrentIdle()
        {
            if (idleSoundId != -1)
            {
                Audio idleSound = SoundManager.GetSoundAudio(idleSoundId);
                idleSound?.Stop();

                idleSoundId = -1;
            }
        }

        public void StopEnemySounds()
        {
            CancelInvoke(nameof(NextIdleSound));
            SetAggroState(false);
            StopCurrentIdle();
        }
    }
}
