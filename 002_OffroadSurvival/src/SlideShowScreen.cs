/*
 * Plays the intro slides in order, fading each in over 0.3 s and advancing every
 * autoChangeSlidePeriodSec or when NextSlide is called. Stepping past the last slide starts a new
 * game.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlideShowScreen : OffroadSurvival.GUIScreen
{
	[SerializeField]
	private List<RectTransform> slides;

	[SerializeField]
	private float autoChangeSlidePeriodSec = 3f;

	private float lastSildeTime;

	private float time = 0.3f;

	/// <summary>
	/// -1 means no slide is shown yet; OnShow resets it so every show starts at the first slide.
	/// </summary>
	private int currentSlideIndex = -1;

	private OffroadSurvival.LoadingScreen loadingScreen;

	private void Awake()
	{
		loadingScreen = OffroadSurvival.GUIController.Instance.FoundScreen<OffroadSurvival.LoadingScreen>();
	}

	protected override void OnShow()
	{
		currentSlideIndex = -1;
		NextSlide();
	}

	private void Update()
	{
		if (Time.time - lastSildeTime >= autoChangeSlidePeriodSec)
		{
			NextSlide();
		}
	}

	public void NextSlide()
	{
		ChangeSlide(++currentSlideIndex);
		lastSildeTime = Time.time;
	}

	private void ChangeSlide(int newSlideIndex)
	{
		if (newSlideIndex < slides.Count)
		{
			slides[newSlideIndex].gameObject.SetActive(true);
			LeanTween.alpha(slides[newSlideIndex], 1f, time).setOnComplete(delegate
			{
				// The previous slide is hidden instantly once the new one has faded in.
				HideSlide(newSlideIndex - 1, 0f);
			});
		}
		else
		{
			HideSlide(newSlideIndex - 1, time);
		}
	}

	private void HideSlide(int slideIndex, float time)
	{
		if (slideIndex != -1)
		{
			// With three slides, indices 0 and 1 fade out as their successors appear. At index 3,
			// HideSlide(2) takes the else branch and starts the game, leaving the last slide
			// visible.
			if (slideIndex < slides.Count - 1)
			{
				LeanTween.alpha(slides[slideIndex], 0f, time).setOnComplete(delegate
				{
					slides[slideIndex].gameObject.SetActive(false);
				});
			}
			else
			{
				StartNewGame();
			}
		}
	}

	private void StartNewGame()
	{
		// Disabling the component stops Update from advancing any further slides.
		enabled = false;
		OffroadSurvival.DataManager.Instance.Clear();
		OffroadSurvival.GameManager.Instance.ReloadAllManagers();
		OffroadSurvival.LevelManager.Instance.LoadDLCLevel(OffroadSurvival.LevelIds.Level1);
	}
}
