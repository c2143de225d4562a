/*
 * Maps a list of interactions onto a fixed set of buttons, labels each with localized text and
 * routes its click to the parent screen. Start builds the type-to-key table from the serialized
 * pairs, UpdateButtons assigns buttons in order, and SetupButtonInteraction labels and wires one
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace OffroadSurvival {
	public class GUIInteractionPanel : MonoBehaviour {
        	[SerializeField]
		private Button[] buttons;
        	[SerializeField]
		private InteractionText[] interactionTexts;
        	
		[SerializeField] private PlayerScreen parentScreen;

		private Action<Interaction> clickToInteraction;
        	
		private Dictionary<InteractionType, string> texts = new Dictionary<InteractionType, string>();

		private void Start()
		{
			foreach (InteractionText it in interactionTexts)
			{
				// Add throws if two entries share an interaction type.
				texts.Add(it.interactionType, it.interactionName);
			}
		}

		/// <summary>
		/// Each interaction takes one button, or two when it has an additive type. Example: with
		/// four buttons, A with an additive type and B fill buttons 0 to 2, and button 3 is hidden;
		/// interactions beyond the last button are dropped.
		/// </summary>
		public void UpdateButtons(List<Interaction> interactions)
		{
			int count = 0;
			foreach (Interaction item in interactions)
			{
                		if (count >= buttons.Length)
                		{
                    			break;
                		}
				SetupButtonInteraction(count, item, false);
				if(item.AdditiveInteractionType != InteractionType.None)
				{
					count++;
					SetupButtonInteraction(count, item, true);
				}
				count++;
			}

			for (int i = count; i < buttons.Length; i++)
			{
				buttons[i].gameObject.SetActive(false);
			}
		}

		private void SetupButtonInteraction(int index, Interaction interaction, bool additive)
		{
			if (index >= buttons.Length)
			{
				return;
			}
			buttons[index].gameObject.SetActive(true);
			string interactionName;
			InteractionType interactionType = interaction.InteractionType;
			if(additive)
			{
				interactionType = interaction.AdditiveInteractionType;
			}
			// Types without an entry, or every type if this runs before Start, show the enum name.
			if (texts.TryGetValue(interactionType, out interactionName))
			{
				buttons[index].GetComponentInChildren<Text>().text = VALRABEX.Localization.LocalizationService.Instance.GetTextByKey(interactionName);
			}
			else
			{
                		buttons[index].GetComponentInChildren<Text>().text = interactionType.ToString();
			}

			// Clearing first keeps a reused button from also firing the handler of its earlier
			// interaction.
			buttons[index].onClick.RemoveAllListeners();
			buttons[index].onClick.AddListener(() => parentScreen.ClickToInteraction(interaction, additive));
		}

		public void SetClickInteraction()
		{

		}

	}
}
