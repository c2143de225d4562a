/*
 * Represents picking up from one particular ItemContainer, and raises the loot remark on the
 * overlay as soon as it is created.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class InteractionContainer : Interaction
    {
        public ItemContainer interactContainer;

        public InteractionContainer(ItemContainer container)
            : base()
        {
            InteractionType = InteractionType.Pickup;
            interactContainer = container;
            
            // A value of -1 always passes the remark's low-value check.
            GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.Loot, -1f);
        }

        /// <summary>
        /// Matches only when the other collider carries this same container component.
        /// </summary>
        public override bool Compare( Collider other )
        {
            ItemContainer container = other.gameObject.GetComponent<ItemContainer>();
            return container == interactContainer;
        }

        /// <summary>
        /// Unity's == treats a destroyed container as null, so the interaction is dropped once the
        /// container is destroyed or its object is inactive.
        /// </summary>
        public override bool IsNeedRemove() 
            => interactContainer == null || !interactContainer.gameObject.activeInHierarchy;
    }
}
