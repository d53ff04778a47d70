/*
 * Shows up to four dialogue choices in the fixed children canvas/option_0 to option_3, each with a
 * text and a ControllerAwarePrompt. Empty Options entries hide their slot. Show scales the slots
 * in, passes the player controller and the game's prompt input delay to each prompt, and
 * subscribes to them. A prompt's action is mapped back to its slot and raised as OnPlayerResponse
 * with that index and text. Hide scales the slots out and unsubscribes. In the editor, references
 * and options are refreshed every frame.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using dorvino.code.game.behaviours;
using dorvino.code.game.utils;


namespace dorvino.code.game.ui {
	[ExecuteInEditMode]
	public class DialogueOptions : MonoBehaviour {
		public delegate void PlayerResponse(int index, string choice);
		public event PlayerResponse OnPlayerResponse;

		/// <summary>
		/// Awake replaces this with a fresh four-slot array.
		/// </summary>
		public string[] Options;
		public bool[] OptionsEnabled;

		[Header("Layout")]
		public bool Flipped;

		/// <summary>
		/// Needs one entry per slot; when Flipped, the x value is mirrored.
		/// </summary>
		public Vector2[] offsets;

		private bool IsDirty;

		private RectTransform[] optionTransforms;
		private List<ControllerAwarePrompt> prompts;
		private Text[] optionTexts;

		/// <summary>
		/// Starts true so the first Show runs; Show and Hide return early when already in that
		/// state, so handlers are never added twice.
		/// </summary>
		private bool hidden;
		public bool ShouldFlip =true;

		public void Awake() {
			Options = new string[4];
			hidden = true;

            prompts = new List<ControllerAwarePrompt>();
			optionTransforms = new RectTransform[4];
			optionTexts = new Text[4];

			OptionsEnabled = new bool[4] { true, true, true, true };

			GetReferences();
			IsDirty = true;
		}

		private void SetPlayerController(PlayerController playerController) {
			foreach (var it in prompts) {
				if (it != null) {
					it.SetPlayerController(playerController, Globals.Instance.GameFeelTweakables.PromptInputDelay);
				}
			}
		}

		/// <summary>
		/// Stores the flag and dims the slot through its CanvasGroup (0.75 against 1); the prompt's
		/// input is left untouched.
		/// </summary>
		public void SetEnabled(int index, bool enabled) {
			OptionsEnabled[index] = enabled;
			var cvsGroup = optionTransforms[index].GetComponent<CanvasGroup>();
			if (!cvsGroup)
				return;

			if (enabled)
				cvsGroup.alpha = 1f;
			else
				cvsGroup.alpha = .75f;





		}

		private void GetReferences() {
			prompts.Clear();
			for(int i = 0; i < 4; i++) {
				// Slot i in every array matches prompts[i], which OnUserAction relies on.
				optionTransforms[i] = base.transform.Find(string.Format("canvas/option_{0}", i)) as RectTransform;
				optionTexts[i] = base.transform.Find(string.Format("canvas/option_{0}/text", i)).gameObject.GetComponent<Text>();
				prompts.Add(base.transform.Find(string.Format("canvas/option_{0}/prompt", i)).GetComponent<ControllerAwarePrompt>());
			}
		}

		private void UpdatePositions() {
			for (int i = 0; i < 4; i++) {
				if (Flipped) {
					// Mirrored slots pivot on their right edge so they extend leftward.
					optionTransforms[i].localPosition = Vector2.Scale(offsets[i], new Vector2(-1.0f, 1.0f));
					optionTransforms[i].pivot = new Vector2(1, 0.5f);
				} else {
					optionTransforms[i].localPosition = offsets[i];
					optionTransforms[i].pivot = new Vector2(0, 0.5f);
				}
			}
		}

		private void UpdateOptions() {
			if (Options == null)
				return;

			for(int i = 0; i < 4; i++) {
				// A slot hides when it lies beyond Options or its string is empty.
				if (i >= Options.Length || string.IsNullOrEmpty(Options[i])) {
					optionTransforms[i].gameObject.SetActive(false);
				} else {
					optionTransforms[i].gameObject.SetActive(true);
					optionTexts[i].text = Options[i];
				}
			}
		}

		public void Update() {
			// Outside play mode, references are rebuilt every frame so editor changes show.
			if (!Application.isPlaying) {
				GetReferences();
				IsDirty = true;
			}

			UpdatePositions();
			if (IsDirty) {
				UpdateOptions();
			}
		}

		public void Show(PlayerController playerController = null) {
			if (hidden == false)
				return;

			for (int i = 0; i < 4; i++) {
				// Slots grow over 0.6, 0.7, 0.8 and 0.9 s after a 0.1 s delay, with a small
				// elastic overshoot.
				float duration = 0.6f + 0.1f * i;

				optionTransforms[i].DOKill();
				var tween = optionTransforms[i].DOScale(1.0f, duration)
					.SetDelay(0.1f); 
				tween.easeOvershootOrAmplitude = 0.1f;
				tween.SetEase(Ease.OutElastic);
			}

			// Prompts are wired only when a controller is given; without one, the options animate
			// in but never respond.
			if (playerController) {
				SetPlayerController(playerController);
				foreach (var it in prompts) {
					if (it != null) {
						it.OnUserAction += OnUserAction;
					}
				}
			}
			hidden = false;
		}

		private void OnUserAction(ControllerAwarePrompt cap) {
			// IndexOf gives the slot because prompts was filled in slot order.
			int optionIndex = prompts.IndexOf(cap);
			if (OnPlayerResponse != null) {
				OnPlayerResponse(optionIndex, Options[optionIndex]);
			}
		}

		public void Hide(bool fast = false) {
			if (hidden)
				return;

			for (int i = 0; i < 4; i++) {
				if (fast) {
					optionTransforms[i].DOKill();
					optionTransforms[i].localScale = Vector2.zero;
				} else {
					// Shrink times are 0.4, 0.3, 0.2 and 0.1 s for slots 0 to 3, never below 0.1.
					float duration = Mathf.Max((0.4f - 0.1f * i), 0.1f);
					optionTransforms[i].DOKill();
					var tween = optionTransforms[i].DOScale(0.0f, duration);
					tween.SetEase(Ease.InExpo);
				}
			}
			foreach (var it in prompts) {
				if (it != null) {
					it.OnUserAction -= OnUserAction;
				}
			}
			hidden = true;
		}

		/// <summary>
		/// Empties every string; the slots hide the next time UpdateOptions runs.
		/// </summary>
		public void ClearOptions() {
			for (int i = 0; i < 4; i++) {
				Options[i] = string.Empty;
			}
		}
	}
}
