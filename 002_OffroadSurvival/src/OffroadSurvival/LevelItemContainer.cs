/*
 * Runs a world loot container through its life cycle. Awake connects to the required item
 * container and finds its trigger collider. Start may fill it through an optional loot generator.
 * After each interaction that leaves it empty, the object either destroys itself or schedules a
 * refill after a delay given in minutes. Destroy wins when both options are set.
 */
using UnityEngine;

namespace OffroadSurvival {
    [RequireComponent(typeof(ItemContainer))]
    public class LevelItemContainer : MonoBehaviour, IContainerListener, IItemsParentObject {
        [SerializeField] private Sprite avatarImage = null;
        [SerializeField] private bool destroyByEmpty = false;
        [SerializeField] private bool generateLootByStart = true;
        /// <summary>
        /// Given in minutes; zero or less means an emptied container is never refilled.
        /// </summary>
        [SerializeField] private float respawnIntervalMin = 0;

        private ItemContainer itemContainer;
        private Collider collider;

        public Sprite AvatarImage
        {
            get
            {
                return avatarImage;
            }
        }

        private void Awake()
        {
            itemContainer = GetComponent<ItemContainer>();
            itemContainer.AddContainerListener(this);
            Collider[] colliders = GetComponents<Collider>();
            // If several trigger colliders exist, the last one found is kept.
            foreach (Collider collider in colliders)
            {
                if (collider.isTrigger)
                {
                    this.collider = collider;
                }
            }
        }

        private void Start()
        {
            if (generateLootByStart)
            {
                RegenerateLoot();
            }         
        }

        private void OnDestroy()
        {
            // Unregisters so the item container does not keep calling a destroyed listener.
            itemContainer.RemoveContainerListener(this);
        }

        public void OnItemRemove(Item item)
        {
        }

        public void OnItemAdded(Item item, int count)
        {
        }

        public void OnFinishInteraction()
        {
            if (itemContainer.IsEmpty() && destroyByEmpty)
            {
                Destroy(gameObject);
            }
            else if (itemContainer.IsEmpty() && respawnIntervalMin > 0)
            {
                // Converts minutes to seconds for Invoke: 2.5 minutes gives 150 seconds. Invoke
                // calls the method by name, so renaming RegenerateLoot silently breaks the refill.
                Invoke("RegenerateLoot", respawnIntervalMin * 60);
            }
        }

        private void RegenerateLoot()
        {
            // Without a LootGenerator on the same object, nothing is generated.
            LootGenerator generator = GetComponent<LootGenerator>();
            if (generator != null)
            {
                generator.GenerateLoot();
            }
        }
    }
}
