/*
 * Manages all screens. It holds every GUIScreen, meaning those placed in the scene plus those
 * instantiated from prefabs at Start, along with a stack of pushed screens and a pause counter.
 * Screens with IsPausedGame set add to the counter when shown and take from it when hidden.
 * Listeners get OnPausedGame when the counter leaves zero and OnResumeGame when it returns to
 * zero. ShowScreen shows a screen without stacking it, PushScreen and ShowLastScreen drive the
 * stack, and Update maps the pause, inventory and quests keys onto these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace OffroadSurvival {

	public class GUIController : Singleton<GUIController> {

		[SerializeField] private GameObject screensRoot;
		[SerializeField] private GUIScreen[] currentScreens;
		[SerializeField] private GameObject[] screenPrefabs;
		[SerializeField] private Camera minimapCamera;
		[Header("Desktop Screen Control")]
		[SerializeField] private KeyCode pauseCancelKeyCode;
		[SerializeField] private GameObject pauseScreenPrefab;
		[SerializeField] private KeyCode inventoryKeyCode;
		[SerializeField] private GameObject inventoryScreenPrefab;
        [SerializeField] private KeyCode questsKeyCode;
        [SerializeField] private GameObject questsScreenPrefab;

        /// <summary>
        /// Filled in Awake from currentScreens so that Start can append the instantiated screens.
        /// </summary>
        private List<GUIScreen> screens;

		/// <summary>
		/// Pushed screens, with the front one on top. ShowScreen does not add to this stack.
		/// </summary>
		private Stack<GUIScreen> screenStack = new Stack<GUIScreen>();

		/// <summary>
		/// The number of open pausing screens; the game counts as paused while it is above zero.
		/// </summary>
		private int pauseStack;
		private List<IGUIGlobalListener> listeners = new List<IGUIGlobalListener>();

		public bool IsGamePaused { get { return pauseStack > 0; } }

		public Camera MinimapCamera { get { return minimapCamera; } }

		private void Awake() {
			Debug.Log("GUIController awake");
			screens = new List<GUIScreen>(currentScreens);
		}

		private void Start() {
			for (int a = 0; a < screenPrefabs.Length; a++) {
				GameObject screenPrefab = screenPrefabs[a];
				GameObject newScreen = Instantiate(screenPrefab);
				if (screensRoot != null) {
					newScreen.transform.SetParent(screensRoot.transform, false);
				} else {
					newScreen.transform.SetParent(gameObject.transform, false);
				}
				GUIScreen screenComponent = newScreen.GetComponent<GUIScreen>();
				screens.Add(screenComponent);
			}

			GUIScreen activeScreen = null;

			// Only the first active screen in list order stays shown. Every other screen, active
			// or not, is deactivated.
			foreach (GUIScreen s in screens) {
				if (s.gameObject.activeSelf && activeScreen == null) {
					activeScreen = s;
				} else {
					s.gameObject.SetActive(false);
				}
			}
		}

		public T FoundScreen<T>() where T : GUIScreen {
			for (int canvasId = 0; canvasId < screens.Count; canvasId++) {
				// Matches the exact type only, so a subclass of T is not found.
				if (screens[canvasId].GetType() == typeof(T)) {
					return screens[canvasId] as T;
				}
			}
			return null;
		}

		public GUIScreen FoundScreen(Type typeScreen) {
			for (int canvasId = 0; canvasId < screens.Count; canvasId++) {
				if (screens[canvasId].GetType() == typeScreen) {
					return screens[canvasId];
				}
			}
			return null;
		}

		public void ShowScreen<T>(bool hideAll = false) where T : GUIScreen {
			GUIScreen screen = FoundScreen<T>();
			if (screen != null) {
				ShowScreen(screen, hideAll);
			} else {
				Debug.LogWarning("Screen " + typeof(T) + " not found!");
			}
		}

		/// <summary>
		/// With hideAll every screen of another type is hidden and the stack is emptied, and a paused
		/// game resumes before the screen is shown.
		/// </summary>
		public void ShowScreen(GUIScreen screen, bool hideAll = false) {
			if (hideAll) {
				foreach (GUIScreen s in screens) {
					if (s.GetType() != screen.GetType()) {
						s.Hide();
					}
				}
				screenStack.Clear();
				if (pauseStack > 0) {
					// Setting the counter to 1 and then decrementing brings it to 0 with a single
					// OnResumeGame call.
					pauseStack = 1;
					DecrementPauseStack();
				}
			}
			screen.Show();
			if (screen.IsPausedGame) {
				IncrementPauseStack();
			}
		}

		public void PushScreen<T>(bool isPopup) where T : GUIScreen {
			GUIScreen screen = FoundScreen<T>();
			if (screen != null) {
				PushScreen(screen, isPopup);
			} else {
				Debug.LogWarning("Screen " + typeof(T) + " not found!");
			}
		}

		public void PushScreen(GUIScreen screen, bool isPopup) {
			if (!isPopup) {
				// A full screen hides everything already stacked; a popup leaves the lower screens
				// visible.
				foreach (GUIScreen s in screenStack) { s.Hide(); }
			}
			// Moving the screen last among its siblings draws it in front.
			screen.transform.SetAsLastSibling();
			screenStack.Push(screen);
			screen.Show();
			if (screen.IsPausedGame) {
				IncrementPauseStack();
			}
		}

		public void ShowLastScreen() {
			if (screenStack.Count == 0) { return; }
			GUIScreen screen = screenStack.Pop();
			screen.Hide();
			if (screen.IsPausedGame) {
				DecrementPauseStack();
			}

			// The new top is shown again and brought to the front, undoing the hiding done when a
			// full screen was pushed over it.
			if (screenStack.Count > 0) {
				GUIScreen lastScreen = screenStack.Peek();
				lastScreen.Show();
				lastScreen.transform.SetAsLastSibling();
			}
		}

        public GUIScreen GetTopPopupScreen() {
            if (screenStack.Count > 0) { 
                return screenStack.Peek(); 
            }
            return null;
        }

        public void HideCurrentScreen() {
            // Stack.Pop throws on an empty stack, so callers check first, as Update does by
            // testing the stack count.
            GUIScreen screen = screenStack.Pop();
            screen.Hide();
            if (screen.IsPausedGame) {
                DecrementPauseStack();
            }
        }

		public void HideAll() {
			foreach (GUIScreen s in screens) {
				s.Hide();
			}
			screenStack.Clear();
			// Zeroing first means the decrement stays at 0 and always sends OnResumeGame, whether
			// or not the game was paused.
			pauseStack = 0;
			DecrementPauseStack();
		}

		public void HideScreen<T>() where T : GUIScreen {
			GUIScreen screen = FoundScreen<T>();
			if (screen != null) {
				// A pushed screen leaves the stack too; only a screen that was shown or stacked
				// gives back its pause.
				bool wasOpen = screen.IsShowed || screenStack.Contains(screen);
				// A Stack enumerates from the top, so Reverse restores the order. For example,
				// stack A, B, C with C on top, after removing B, enumerates as C, A, reverses to
				// A, C, and is rebuilt with C on top.
				screenStack = new Stack<GUIScreen>(screenStack.Where(s => s != screen).Reverse());
				screen.Hide();
				if (screen.IsPausedGame && wasOpen) {
					DecrementPauseStack();
				}
			} else {
				Debug.LogWarning("Screen " + typeof(T) + " not found!");
			}
		}

		public void AddGlobalListener(IGUIGlobalListener listener) {
			// Duplicates are ignored, so each listener is told once per change.
			if (!listeners.Contains(listener)) {
				listeners.Add(listener);
			}
		}

		public void RemoveGlobalListener(IGUIGlobalListener listener) {
			listeners.Remove(listener);
		}

		private void IncrementPauseStack() {
			if (pauseStack == 0) {
				// Only the change away from zero notifies listeners; nested pausing screens just
				// raise the count.
				listeners.ForEach(listener => listener.OnPausedGame());
			} 
			pauseStack++;
		}

		private void DecrementPauseStack() {
			// Clamped at zero. A decrement at zero still sends OnResumeGame.
			pauseStack = Math.Max(pauseStack - 1, 0);
			if (pauseStack == 0) {
				listeners.ForEach(listener => listener.OnResumeGame());
			}
		}

		public static void UpdateDebugText(string str) {
			Instance.FoundScreen<TopInGameScreen>().SetText(str);
		}

		void Update() {
			if (Input.GetKeyDown(pauseCancelKeyCode)) {
				if (screenStack.Count == 0) {
					// The prefab only supplies a type; the matching screen instance from the list
					// is pushed as a popup.
					GUIScreen screenPrefabComponent = pauseScreenPrefab.GetComponent<GUIScreen>();
					var pauseScreen = FoundScreen(screenPrefabComponent.GetType());
					if (pauseScreen != null) {
						PushScreen(pauseScreen, true);
					}
				} else {
					GUIScreen topScreen = GetTopPopupScreen();
					// With screens open, the key closes the top one only if it allows cancelling.
					if (topScreen != null && topScreen.CancelAvaliable) {
						ShowLastScreen();
					}
				}
			}

			if (Input.GetKeyDown(inventoryKeyCode)) {
				if (screenStack.Count == 0) {
					GUIScreen screenPrefabComponent = inventoryScreenPrefab.GetComponent<GUIScreen>();
					var invScreen = FoundScreen(screenPrefabComponent.GetType());
					if (invScreen != null) {
						// The player's inventory fills the screen (bag, equipment, stats) and pushes it.
						LevelManager.Instance.CurrentPlayer.OpenInventory();
					}
				} else {
					GUIScreen topScreen = GetTopPopupScreen();
					if (topScreen != null && topScreen.CancelAvaliable) {
                        var invComponent = inventoryScreenPrefab.GetComponent<GUIScreen>();
                        // The inventory key closes only the inventory screen; any other top screen
                        // stays open.
                        if (topScreen.GetType() == invComponent.GetType()) {
						    HideCurrentScreen();
                        }
					}
				}
			}

            if (Input.GetKeyDown(questsKeyCode)) {
                if (screenStack.Count == 0) {
                    GUIScreen screenPrefabComponent = questsScreenPrefab.GetComponent<GUIScreen>();
                    var questsScreen = FoundScreen(screenPrefabComponent.GetType());
                    if (questsScreen != null) {
                        PushScreen(questsScreen, true);
                    }
                } else {
                    // Same pattern as the inventory key: the quests screen opens when nothing is
                    // stacked and closes only when it is on top.
                    GUIScreen topScreen = GetTopPopupScreen();
                    if (topScreen != null && topScreen.CancelAvaliable) {
                        var questsComponent = questsScreenPrefab.GetComponent<GUIScreen>();
                        if (topScreen.GetType() == questsComponent.GetType()) {
                            HideCurrentScreen();
                        }
                    }
                }
            }
		}
	}
}
