/*
 * Shows a reward's sprite and count; Init stores the values, and Start, which must come after it,
 * writes them to the UI, e.g. 3 gives "x3".
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
	public class GUIRewardIcon : MonoBehaviour
	{

		[SerializeField]
		private Image itemImage;
		[SerializeField]
		private Text itemCountText;

		private Sprite itemSprite;
		private int itemCount;

		private void Start()
		{
			itemImage.sprite = itemSprite;
			itemCountText.text = "x" + itemCount.ToString();
		}

		public void Init(Sprite itemSprite, int itemCount)
		{
			this.itemSprite = itemSprite;
			this.itemCount = itemCount;
		}

	}
}
