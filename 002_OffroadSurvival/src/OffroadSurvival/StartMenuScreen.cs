/*
 * Sets up the main menu on start. It hides the debug buttons outside debug builds, plays a random
 * menu track, and shows or locks the continue button based on the saved state. New game goes
 * through the slideshow screen and continue reloads the last level. The remaining handlers clear
 * the profile, drop missions or test-load a scene asynchronously.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using OffroadSurvival.Config;

namespace OffroadSurvival
{
	public class StartMenuScreen : GUIScreen
	{
		[SerializeField]
		private Button clearButton;

		[SerializeField]
		private Button dropButton;

		[SerializeField]
		private Image respawnImage;

		[SerializeField]
		private AudioClip[] menuTheme;

		[SerializeField]
		private float menuThemeVolume = 1f;

		[SerializeField]
		private Button continueButton;

		[SerializeField]
		private Text loadingProgressText;

		private void Start()
		{
			if (!Debug.isDebugBuild)
			{
				clearButton.gameObject.SetActive(false);
				dropButton.gameObject.SetActive(false);
			}
			// Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can
			// be picked.
			SoundManager.PlayMusic(menuTheme[Random.Range(0, menuTheme.Length)], menuThemeVolume, true, false, 2f, 2f);
			continueButton.gameObject.SetActive(DataManager.Instance.IsGameStarted());
			respawnImage.gameObject.SetActive(DataManager.Instance.GetDeathState());
			// A dead player with no respawn tablets sees the continue button but cannot press it.
			if (DataManager.Instance.GetDeathState() && DataManager.Instance.GetRespawnTabletCount() == 0)
			{
				continueButton.interactable = false;
			}
			// The ad is shown only when ads are enabled and a saved game exists.
			if (!GameManager.Instance.IsAdsDisabled && DataManager.Instance.IsGameStarted())
			{
				MIBEVO_Show.Instance.ShowNow();
			}
		}

		public void NewGameButtonClick()
		{
			GUIController.Instance.ShowScreen<SlideShowScreen>(false);
		}

		private void StartNewGame()
		{
			DataManager.Instance.Clear();
			GameManager.Instance.ReloadAllManagers();
			LevelManager.Instance.LoadDLCLevel(LevelIds.Level1);
		}

		public void ContinueGameButtonClick()
		{
			LevelManager.Instance.LoadLastLevel();
		}

		public void ClearProfile()
		{
			DataManager.Instance.Clear();
			// Unlike starting a new game, this also resets PlayerPrefs before the managers reload.
			DataManager.Instance.ResetPlayerPrefs();
			GameManager.Instance.ReloadAllManagers();
		}

		public void DropMissions()
		{
			FindObjectOfType<DataManager>().DropMissions();
		}

		public void TestLoadMap()
		{
			StartCoroutine(LoadYourAsyncScene());
		}

		private IEnumerator LoadYourAsyncScene()
		{
			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(2);
			asyncLoad.allowSceneActivation = true;
			while (!asyncLoad.isDone)
			{
				yield return null;
				// Progress runs from 0 to 1 and is printed raw every frame until loading
				// completes.
				loadingProgressText.text = asyncLoad.progress.ToString();
			}
			Debug.Log("Test scene is loaded!!!!!");
		}
	}
}
