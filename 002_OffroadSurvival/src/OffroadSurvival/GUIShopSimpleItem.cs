/*
 * Shows one pack item: Init stores the sprite and count, and Start, which must come after Init,
 * applies them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OffroadSurvival
{
    public class GUIShopSimpleItem : MonoBehaviour
    {
        [SerializeField]
        Image productImage;
        [SerializeField]
        Text productCount;

        Sprite productSprite;
        int count;


        public void Init(Sprite productSprite, int count)
        {
            this.productSprite = productSprite;
            this.count = count;
        }

        void Start()
        {
            productImage.sprite = productSprite;
            // A count of 1 or less hides the label, so single items show only the icon; 3 is shown
            // as "x 3".
            productCount.gameObject.SetActive(count > 1);
            productCount.text = "x " + count.ToString("0");
        }
    }
}
