/*
 * Search-a-container mission step. Activate shows the object, wakes the target container and its
 * effect, then one frame later fills a container with loot from this object's own LootGenerator
 * and listens to it. The container is the serialized or Init-supplied one, or the garage's current
 * car carrier when none is set and the special type is CarCarrier. When an interaction ends and
 * that container is empty, full progress is reported. Deactivate stops listening, detaches the
 * generator and hides everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OffroadSurvival
{
    public class MissionSearchContainer : MissionHelper, IContainerListener
    {
        [SerializeField]
        private LootGenerator container;

        [SerializeField]
        private SpecialContainersType specialContainer;

        [SerializeField]
        private GameObject effect;

        private LootGenerator selfGenerator;
        private System.Action<float> onUpdateProgress;

        private void Awake()
        {
            // The generator on this same object is what fills the target container; without one,
            // the container is only cleared.
            selfGenerator = GetComponent<LootGenerator>();
        }

        public void Init(LootGenerator container, GameObject effect)
        {
            this.container = container;
            this.effect = effect;
        }

        public override void Activate(float progress, System.Action<float> onUpdateProgress)
        {
            gameObject.SetActive(true);

            // Если у контейнера есть родительский ActivateLoot, и он выключен (выключенная машина например)
            // то активируем
            ActivateLoot activateLoot = GetComponent<ActivateLoot>();
            // The ActivateLoot component is looked up on this object, not on the container; it
            // runs only when the container's parent is inactive in the hierarchy.
            if (activateLoot != null && container != null && container.transform.parent != null && !container.transform.parent.gameObject.activeInHierarchy)
            {
                activateLoot.Activate();
            }

            if (container != null)
            {
                container.gameObject.SetActive(true);
            }

            this.onUpdateProgress = onUpdateProgress;

            if (effect != null)
            {
                effect.SetActive(true);

                ParticleSystem[] parts = effect.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem part in parts)
                {
                    part.Play();
                }
            }

            // The coroutine runs on this object, which needs it active; the first line of Activate
            // makes sure of that.
            StartCoroutine(DefferGenerateLoot());
        }

        private IEnumerator DefferGenerateLoot()
        {
            yield return null;

            ItemContainer processContainer = null;
            // An assigned container takes priority; the car carrier is used only when no container
            // is set.
            if (container == null && specialContainer == SpecialContainersType.CarCarrier)
            {
                processContainer = LevelManager.Instance.CurrentLevel.Garage.CurrentCar.Carrier;
            }
            else if (container != null)
            {
                processContainer = container.LootContainer;
            }

            // Генерируем вещи на текущем контейнере
            if (processContainer != null)
            {
                processContainer.ClearContainer();
                if (selfGenerator != null)
                {
                    selfGenerator.SetItemContainer(processContainer);

                    selfGenerator.GenerateLoot();

                    selfGenerator.LootContainer.AddContainerListener(this);
                }
            }
        }

        // Деактивируем задание, нужно переопределить в наследниках
        public override void Deactivate()
        {
            if (selfGenerator != null && selfGenerator.LootContainer != null)
            {
                selfGenerator.LootContainer.RemoveContainerListener(this);
                selfGenerator.SetItemContainer(null);
            }

            if (container != null)
            {
                container.gameObject.SetActive(false);
            }

            gameObject.SetActive(false);

            if (effect != null)
            {
                effect.SetActive(false);
            }
        }

        public void OnItemRemove(Item item)
        {
        }

        public void OnItemAdded(Item item, int count)
        {
        }

        /// <summary>
        /// Only the end of an interaction is checked, not each removal, so progress 1 is reported
        /// once an interaction finishes with nothing left.
        /// </summary>
        public void OnFinishInteraction()
        {
            if (selfGenerator.LootContainer.IsEmpty() && onUpdateProgress != null)
            {
                onUpdateProgress.Invoke(1f);
            }
        }
    }
}
