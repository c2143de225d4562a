/*
 * Shown when the player dies: it plays a one-shot death track, shows a localized reason for the
 * ChangeReason passed to Init before showing, and offers respawn, a new game or a return to the
 * menu. OnHide stops that track by its stored id and restarts the level's background music.
 */
using System;
using VALRABEX.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class DeathScreen : GUIScreen
    {
        [SerializeField]
        private Text reasonText;
        [SerializeField]
        private Button respawnButton;
        [SerializeField]
        private AudioClip dieSound;
        [SerializeField]
        private float dieSoundVolume = 1f;
        [SerializeField]
        private ReasonTag[] reasons;
        private ChangeReason reason;
        private int musicId = -1;

        protected override void OnShow()
        {
            musicId = SoundManager.PlayMusic(
                dieSound,
                dieSoundVolume,
                false,
                false,
                1f,
                1f);
            // The reason text comes from the first reasons entry whose reason matches; a reason
            // with no entry falls back to a fixed English line.
            var reasonIndex = Array.FindIndex(reasons, (curReason) => curReason.reason == reason);
            if (reasonIndex != -1)
            {
                reasonText.text = LocalizationService.Instance.GetTextByKey(reasons[reasonIndex].text);
            }
            else
            {
                reasonText.text = "Death for the obscure reasons";
            }
            // IsFirstClear is stored as a string; while it reads "true", it is set to "false" and
            // a YouHaveRespawnScreen is pushed above this one.
            if (DataManager.Instance.IsFirstClear == "true")
            {
                DataManager.Instance.IsFirstClear = "false";
                GUIController.Instance.PushScreen<YouHaveRespawnScreen>(true);
            }

            if (!GameManager.Instance.IsAdsDisabled)
                MIBEVO_Show.Instance.ShowNow();
        }

        protected override void OnHide()
        {
            var music = SoundManager.GetMusicAudio(musicId);
            music?.Stop();
            musicId = -1;
            LevelManager.Instance.CurrentLevel.StartBackMusic();
        }

        public void Init(ChangeReason deathReason)
        {
            reason = deathReason;
        }

        public void RespawnClick()
        {
            // With at least one respawn tablet the player respawns and the previous screen
            // returns; with none, the buy-respawn screen is pushed instead.
            if (DataManager.Instance.GetRespawnTabletCount() > 0)
            {
                LevelManager.Instance.CurrentLevel.Player.Respawn();
                GUIController.Instance.ShowLastScreen();
            }
            else
            {
                GUIController.Instance.PushScreen<BuyRespawnScreen>(true);
            }
        }

        public void NewGameClick()
        {
            // Saved data is cleared first, then every manager is reloaded and level 1 is loaded,
            // which starts the game over.
            DataManager.Instance.Clear();
            GameManager.Instance.ReloadAllManagers();
            LevelManager.Instance.LoadDLCLevel(LevelIds.Level1);
        }

        public void LeftGameClick()
        {
            GameManager.Instance.LoadMenu();
        }

        public void BackClick()
        {
            GUIController.Instance.HideCurrentScreen();
        }
    }
}
