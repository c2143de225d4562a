/*
 * Attaches a sprite to an items parent object, exposed read-only as its avatar image.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class CustomContainerAvatar : MonoBehaviour, IItemsParentObject
    {
        [SerializeField]
        private Sprite avatar;

        public Sprite AvatarImage
        {
            get { return avatar; }
        }
    }
}
