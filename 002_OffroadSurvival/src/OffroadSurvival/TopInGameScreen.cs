/*
 * In-game top bar with menu and teleport-to-base buttons, plus a debug text and frame counter that
 * are shown only in debug mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
	public class TopInGameScreen : GUIScreen
	{
		[SerializeField]
		private Text debugText;

		[SerializeField]
		private Text fpsText;

		private int count;

		private float lastTime;

		private void Start()
		{
			fpsText.gameObject.SetActive(GameManager.Instance.IsDebug);
			debugText.gameObject.SetActive(GameManager.Instance.IsDebug);
		}

		public void MenuButtonClick()
		{
			LevelManager.Instance.CurrentLevel.UnloadLevel();
			GameManager.Instance.LoadMenu();
		}

		public void SetText(string text)
		{
			debugText.text = text;
		}

		public void RespawnButtonClick()
		{
			LevelManager.Instance.CurrentLevel.TeleportToBase();
		}

		private void Update()
		{
			// Counts frames in windows of about one second; for example, 60 frames by the time 1
			// second has built up shows "60". Any time past the second is dropped on reset.
			lastTime += Time.deltaTime;
			count++;
			if (lastTime >= 1f)
			{
				fpsText.text = count.ToString();
				lastTime = 0f;
				count = 0;
			}
		}
	}
}
