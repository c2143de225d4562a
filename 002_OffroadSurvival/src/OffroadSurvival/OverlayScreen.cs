/*
 * Draws the in-game overlay: short remark bubbles that follow a world target, a blood flash on
 * damage, and a snow layer in the cold. RaiseEvent gates a remark by its per-event cooldown, a
 * global cooldown, a debug switch and a value threshold. It then picks a text and passes it to
 * ShowRemarks. ShowRemarks shows one localized remark at a time for two seconds, and Update keeps
 * the bubble over its target each frame. A remark raised during pause is kept in stackedMessage
 * and shown on OnResumeGame. That works because Start registers the screen as a global listener.
 */
using VALRABEX.Localization;
using OffroadSurvival.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class OverlayScreen : GUIScreen, IGUIGlobalListener
    {
        [SerializeField]
        private RectTransform       remarksPanel;
        private Transform           remarksTarget;
        [SerializeField]
        private RectTransform       bloodImage;
        [SerializeField]
        private RectTransform       snowImage;
        [SerializeField]
        private Text                remarksText;
        [SerializeField]
        private WeatherBuffConfig   weatherBuff;
        [SerializeField]
        private RemarksConfig       remarksConfig;
        /// <summary>
        /// Blood overlay opacity: PlayerDamage raises it and Update lowers it over time.
        /// </summary>
        private float               damageLevel;
        private float lastRemarkTime;
        /// <summary>
        /// Latest remark key held back while the game was paused; only one is kept, and a newer one
        /// replaces it.
        /// </summary>
        private string              stackedMessage;
        /// <summary>
        /// Ratio of panel height to text height, measured once in Start; later texts size the panel
        /// by this ratio.
        /// </summary>
        private float               originalAspect;
        private Dictionary<RemarkEvents, RemarkState> remarks = new Dictionary<RemarkEvents, RemarkState>();

        /// <summary>
        /// Runtime state for one remark event: its config, when it last fired and which text it
        /// last showed.
        /// </summary>
        private class RemarkState
        {
            public RemarkEvents curEvent;
            public float        lastTime;
            public string       lastRemark;
            public RemarkInfo   info;
        }

        public void OnPausedGame()
        {
        }

        public void OnResumeGame()
        {
            // A remark deferred during pause is shown once on resume and then dropped.
            if(stackedMessage != null)
            {
                ShowRemarks(stackedMessage);
                stackedMessage = null;
            }
        }

        private void Start()
        {
            GUIController.Instance.AddGlobalListener(this);

            // Each remarkType may appear in the config only once, because Dictionary.Add throws on
            // a duplicate key.
            foreach (RemarkInfo remarkInfo in remarksConfig.remarks)
            {
                RemarkState state = new RemarkState()
                {
                    curEvent = remarkInfo.remarkType,
                    info = remarkInfo,
                    lastTime = 0f
                };
                remarks.Add(remarkInfo.remarkType, state);
            }
            // Example: a panel 100 high around text 50 high gives 100 / 50 * 0.7 = 1.4. A later
            // text 80 high then gets a panel 112 high.
            originalAspect =  remarksPanel.rect.height / remarksText.rectTransform.rect.height * 0.7f;
        }

        /// <summary>
        /// Per-event cooldown. lastTime starts at 0, so the first remark of an event can only fire
        /// once Time.time reaches minTimeSpawnSec.
        /// </summary>
        private bool LocalTimer(RemarkState state)
        {
            return Time.time - state.lastTime >= state.info.minTimeSpawnSec;
        }

        /// <summary>
        /// Cooldown since any remark at all; remarks with isGlobalMinTimeSpawnEnabled off skip it.
        /// </summary>
        private bool GlobalTimer(RemarkState state)
        {
            return (Time.time - lastRemarkTime >= remarksConfig.globalMinTimeSpawnSec) || !state.info.isGlobalMinTimeSpawnEnabled;
        }

        /// <summary>
        /// In non-debug builds this always passes; in debug builds each remark's isOn switch
        /// decides.
        /// </summary>
        private bool OnDebug(RemarkState state)
        {
            return !Debug.isDebugBuild || state.info.isOn;
        }

        /// <summary>
        /// value must be at or below lowValue for the remark to fire. Callers that pass -1f, such
        /// as AfterSleep or BrokenCar, fire whenever lowValue is -1 or more.
        /// </summary>
        public void RaiseEvent(RemarkEvents remarkEvent, float value, int overrideTextIndex = -1,Transform target = null)
        {
            RemarkState foundRemark;
            if (remarks.TryGetValue(remarkEvent, out foundRemark))
            {
                if (LocalTimer(foundRemark) && GlobalTimer(foundRemark) && OnDebug(foundRemark) && value <= foundRemark.info.lowValue)
                {
                    // After the first showing, a random text is picked that differs from the last
                    // one, unless there is only one text. Example: texts A, B, C with last B picks
                    // from A and C.
                    if (!string.IsNullOrEmpty(foundRemark.lastRemark) && overrideTextIndex == -1)
                    {
                        var elements = foundRemark.info.remarkTexts.Length == 1 ? foundRemark.info.remarkTexts : foundRemark.info.remarkTexts.Where(s => s != foundRemark.lastRemark);
                        int randomIndex = UnityEngine.Random.Range(0, elements.Count());
                        foundRemark.lastRemark = elements.ElementAt(randomIndex);
                    }
                    else if (foundRemark.info.remarkTexts.Length > 0)
                    {
                        // On the first showing, or with an override, the override index is used
                        // when it is in range; otherwise the first text is used.
                        if (overrideTextIndex >= 0 && overrideTextIndex < foundRemark.info.remarkTexts.Length)
                        {
                            foundRemark.lastRemark = foundRemark.info.remarkTexts[overrideTextIndex];
                        }
                        else
                        {
                            foundRemark.lastRemark = foundRemark.info.remarkTexts[0];
                        }
                    }
                    else
                    {
                        // An event with no texts does nothing and leaves its timers untouched.
                        return;
                    }
                    // Both timers are stamped even if ShowRemarks then drops or defers the text,
                    // so the cooldowns start anyway.
                    foundRemark.lastTime = Time.time;
                    ShowRemarks(foundRemark.lastRemark, target);
                    lastRemarkTime = Time.time;
                }
            }
        }

        /// <summary>
        /// remarksText is a localization key, not display text. The target defaults to the level's
        /// remark transform for the player.
        /// </summary>
        public void ShowRemarks(string remarksText, Transform target = null)
        {
            // A remark is deferred only when it would otherwise have been shown: the game is
            // paused, no bubble is visible and the player is active.
            if(GUIController.Instance.IsGamePaused && !remarksPanel.gameObject.activeSelf && LevelManager.Instance.CurrentPlayer.IsActived)
            {
                stackedMessage = remarksText;
            }
            // Only one bubble is shown at a time. A remark arriving while one is visible, while
            // paused or with the player inactive is discarded here.
            if (GUIController.Instance.IsGamePaused || remarksPanel.gameObject.activeSelf || !LevelManager.Instance.CurrentPlayer.IsActived)
            {
                return;
            }
            if(target == null)
            {
                remarksTarget = LevelManager.Instance.CurrentLevel.RemarksPlayerTransform;
            }
            else
            {
                remarksTarget = target;
            }

            remarksPanel.gameObject.SetActive(true);
            this.remarksText.text = LocalizationService.Instance.GetTextByKey(remarksText);
            // The panel is resized a frame later, once the text's rect height reflects the new
            // string.
            StartCoroutine(UpdateRemarksSize());
            LeanTween.alpha(remarksPanel, 1f, 0.5f);
            // Any pending hide is cancelled first, so the bubble always stays visible for 2
            // seconds from this call.
            CancelInvoke("HideRemarks");
            Invoke("HideRemarks", 2f);
        }
        

        /// <summary>
        /// Waits one frame, then sets the panel height to the new text height times originalAspect,
        /// keeping the panel width.
        /// </summary>
        private System.Collections.IEnumerator UpdateRemarksSize()
        {
            yield return null;
            remarksPanel.sizeDelta = new Vector2(remarksPanel.sizeDelta.x,this.remarksText.rectTransform.rect.height * originalAspect);
        }

        private void HideRemarks()
        {
            LeanTween.alpha(remarksPanel, 0f, 0.5f).setOnComplete(() =>
            {
                remarksPanel.gameObject.SetActive(false);
            });
        }

        private void Update()
        {
            if (remarksPanel.gameObject.activeSelf)
            {
                // The bubble is moved to the target's screen position every frame, so it tracks a
                // moving player or object.
                var remarkPanelPos = Camera.main.WorldToScreenPoint(remarksTarget.position);
                remarksPanel.position = remarkPanelPos;
            }

            if (damageLevel > 0.001f)
            {
                // Blood fades at 0.2 per second, and the opacity equals damageLevel. One hit of
                // 0.3 fades out in 1.5 seconds.
                damageLevel = damageLevel - Time.deltaTime * 0.2f;
                bloodImage.GetComponent<Image>().color = new Color(1, 1, 1, damageLevel);
            }

            // The blood image is switched on above 0.001 and off below 0.0001, so it does not
            // flicker on and off near zero.
            if (damageLevel > 0.001f && !bloodImage.gameObject.activeSelf)
            {
                bloodImage.gameObject.SetActive(true);
            }
            else if (damageLevel < 0.0001f && bloodImage.gameObject.activeSelf)
            {
                bloodImage.gameObject.SetActive(false);
            }
        }

        public void PlayerDamage()
        {
            // Hits add up. Two quick hits give 0.6, which takes 3 seconds to fade.
            damageLevel += 0.3f;
        }

        /// <summary>
        /// Below minHeatTemp the snow fades in over 1 second; otherwise visible snow fades out over
        /// 0.5 seconds and is then deactivated.
        /// </summary>
        public void PlayerChangeTemperature(float newTemp)
        {
            if (newTemp < weatherBuff.minHeatTemp)
            {
                // A fade-out still running would deactivate the snow when it ends, so it is stopped.
                LeanTween.cancel(snowImage.gameObject);
                snowImage.gameObject.SetActive(true);
                LeanTween.alpha(snowImage, 1f, 1f);
            }
            else if (snowImage.gameObject.activeSelf)
            {
                LeanTween.alpha(snowImage, 0f, 0.5f).setOnComplete(() =>
                {
                    snowImage.gameObject.SetActive(false);
                });
            }
        }

    }
}
