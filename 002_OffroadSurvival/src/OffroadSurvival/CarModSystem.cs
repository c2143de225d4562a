/*
 * Keeps the car's modification slots in step with a virtual item container and with the parameter
 * system. Equipping a mod puts it in the socket matching its CarModType, adds its parameter
 * modifiers and subscribes to its durability changes; taking it off reverses this. The body mod's
 * durability is written straight into the HealthLevel parameter. Other mods only report durability
 * and cracking to the registered listeners. Load and InitMods rebuild the sockets from the virtual
 * container, and wear and damage are spread over the equipped mods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Sprites;

namespace OffroadSurvival
{
    public class CarModSystem : MonoBehaviour
    {
        [SerializeField] private ParametersSystem paramSystem;
        [SerializeField] private CarModSocket[] sockets;
        [SerializeField] private ItemContainer virtualItemContainer;

        public CarModSocket[] Sockets => sockets;
        public ItemContainer VirtualEquipmentContainer => virtualItemContainer;

        /// <summary>
        /// These are the callback targets for equip, take-off, durability, cracking and finish
        /// events. SetModificationListener keeps the list free of duplicates.
        /// </summary>
        private List<ICarModSystemListener> listeners = new List<ICarModSystemListener>();

        public void SetModificationListener( ICarModSystemListener listener )
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add( listener );
            }
        }

        public void RemoveModificationListener( ICarModSystemListener listener )
        {
            listeners.Remove( listener );
        }

        public CarModItem FoundItem( CarModType type )
        {
            int socketIndex = Array.FindIndex(sockets, ( socket ) => socket.carModType == type );
            if(socketIndex != -1)
            {
                return sockets[ socketIndex ].CurrentItem;
            }

            return null;
        }

        /// <summary>
        /// Places each CarModItem found in the virtual container into its matching socket and
        /// applies its influence. Items with no matching socket stay only in the container.
        /// </summary>
        public void InitMods()
        {
            foreach(InventorySocket inventorySocket in virtualItemContainer.GetSockets())
            {
                CarModItem modItem = inventorySocket.CurrentItem as CarModItem;
                if(modItem != null)
                {
                    int socketIndex = Array.FindIndex(sockets, ( socket ) => socket.carModType == modItem.ModType );
                    if(socketIndex != -1)
                    {
                        sockets[ socketIndex ].CurrentItem = modItem;
                        ApplyModInfluence( modItem, modItem.ModType );
                    }
                }
            }
        }

        public bool IsModsReady()
        {
            int numEquippedMods = 0;
            bool isHaveBodyMod = false;
            foreach(CarModSocket socket in sockets)
            {
                if(socket.CurrentItem != null && socket.CurrentItem.Durability > 0.00001f)
                {
                    numEquippedMods++;
                    if(socket.carModType == CarModType.Body)
                        isHaveBodyMod = true;
                }
            }

            // Returns true when every socket holds a mod with durability above zero, or when
            // exactly one does not and no working mod sits in a Body socket. With a single Body
            // socket, the only gap tolerated is a missing or worn-out body. Example: 5 sockets
            // with 4 working mods and the body among the missing gives true.
            return numEquippedMods == sockets.Length || (numEquippedMods == sockets.Length - 1 && !isHaveBodyMod);
        }

        public void Apply(ConsumedItem item)
        {
            // Consumables change Current directly rather than adding a modifier, so nothing is
            // removed later. Parameter types the system does not know are skipped.
            foreach(ParamModifier paramModifier in item.ChangedParams)
            {
                Parameter param = paramSystem.FindParam(paramModifier.paramType);
                if(param != null)
                {
                    param.Current += paramModifier.paramValue;
                }
            }
        }

        public void Equip( CarModItem item, ItemContainer bag )
        {
            int socketIndex = Array.FindIndex(sockets, ( socket ) => socket.carModType == item.ModType );
            if(socketIndex == -1)
            {
                Debug.LogError(string.Format("Car mod socket {0} not found on car!", item.Name));
                return;
            }

            CarModItem currentMod = sockets[ socketIndex ].CurrentItem;
            // An occupied socket is emptied first, so the old mod's modifiers are removed before
            // the new ones are added. The old mod's durability callback is detached, and it goes
            // back to the bag or, when there is no bag, out of the virtual container.
            if(currentMod != null)
            {
                takeOffForSocket( currentMod, ref sockets[ socketIndex ] );
                currentMod.ClearChangeDurabilityEvent();
                
                if(bag != null)
                    bag.ReplaceItemFromContainer( currentMod, virtualItemContainer, 1 );
                else
                    virtualItemContainer.RemoveCustomItem(currentMod, 1);
                listeners.ForEach(( listener ) => listener.OnTakeOff( currentMod ));
            }

            // With a bag, the new mod is moved from the bag into the virtual container. Without
            // one, as in Load, the mod is expected to be there already.
            if(bag != null)
            {
                virtualItemContainer.ReplaceItemFromContainer( item, bag, 1 );
            }

            sockets[ socketIndex ].CurrentItem = item;
            ApplyModInfluence( item, sockets[ socketIndex ].carModType );
            
            listeners.ForEach(( listener ) => listener.OnEquip( item ));
        }

        public void TakeOff(CarModItem item, ItemContainer bag)
        {
            int socketIndex = Array.FindIndex(sockets, ( socket ) => socket.CurrentItem == item );

            if(socketIndex != -1)
            {
                // Without a bag, the mod stays in the virtual container and only its socket is
                // cleared.
                if(bag != null)
                    bag.ReplaceItemFromContainer( sockets[ socketIndex ].CurrentItem, virtualItemContainer, 1 );

                takeOffForSocket( item, ref sockets[ socketIndex ] );
            }

            // This runs even when no socket held the item. Removing a body drives HealthLevel to 0
            // and detaches its durability callback.
            if(item.ModType == CarModType.Body)
            {
                OnChangeBodyDurability(item, 0);
                item.ClearChangeDurabilityEvent();
            }
            
            listeners.ForEach(( listener ) => listener.OnTakeOff( item ));
        }

        /// <summary>
        /// Removes the item's modifiers from each parameter by level and owner, pairing with
        /// AddModifier in ApplyModInfluence, then empties the socket. Each parameter type must be
        /// known to the parameter system.
        /// </summary>
        private void takeOffForSocket(CarModItem item, ref CarModSocket socket)
        {
            foreach(ParamModifier paramModifier in item.ChangedParams)
            {
                paramSystem.FindParam(paramModifier.paramType).RemoveModifier(paramModifier.paramLevel, item);
            }
            socket.CurrentItem = null;
        }

        /// <summary>
        /// Body durability is the car's health: a body at durability 70 sets HealthLevel's Current
        /// to 70.
        /// </summary>
        private void OnChangeBodyDurability(CarModItem item, float newDurability)
        {
            listeners.ForEach(( listener ) => listener.OnChangeDurability( item, newDurability ));
            Parameter hp = paramSystem.FindParam(ParameterType.HealthLevel);
            hp.Current = newDurability;
        }
        
        private void OnChangeAnyDurability(CarModItem item, float newDurability)
        {
            listeners.ForEach(( listener ) => listener.OnChangeDurability( item, newDurability ));
            // Below this threshold the mod counts as cracked, and listeners are told so on every
            // durability change that lands there.
            if(newDurability < 0.00001f)
            {
                listeners.ForEach(( listener ) => listener.OnModCracked() );
            }
        }

        public void ApplyWear(float wearFactor)
        {
            foreach(CarModSocket socket in sockets)
            {
                if(socket.CurrentItem != null)
                {
                    socket.CurrentItem.ApplyWear( wearFactor );
                }
            }
        }

        /// <summary>
        /// Damage goes entirely to a working body. Otherwise one random non-body mod takes it, and
        /// when none is equipped the damage is dropped.
        /// </summary>
        public void GiveDamage(float damage)
        {
            CarModItem equippedBody = FoundItem( CarModType.Body );
            if(equippedBody != null && equippedBody.Durability > 0.00001f)
            {
                equippedBody.ApplyWear( damage );
            }
            else
            {
                CarModItem[] arrayItems = new CarModItem[sockets.Length];

                int index = 0;
                foreach(CarModSocket socket in sockets)
                {
                    if(socket.CurrentItem != null && socket.CurrentItem.ModType != CarModType.Body)
                    {
                        arrayItems[ index++ ] = socket.CurrentItem;
                    }
                }

                // Random.Range with int bounds excludes the maximum, so 3 collected mods give an
                // index of 0, 1 or 2.
                if(index > 0)
                    arrayItems[ UnityEngine.Random.Range(0, index) ].ApplyWear( damage );
            }
        }

        private void ApplyModInfluence(CarModItem item, CarModType modType)
        {
            if(item != null)
            {
                foreach(ParamModifier paramModifier in item.ChangedParams)
                {
                    paramSystem.FindParam(paramModifier.paramType).AddModifier(paramModifier, item);
                }

                // Body mods and other mods get different durability handlers. Each handler is also
                // called once right away, so health and listeners reflect the current durability
                // at once.
                if(item.ModType == CarModType.Body)
                {
                    item.SetChangeDurabilityEvent(OnChangeBodyDurability);
                    OnChangeBodyDurability( item, item.Durability );
                }
                else
                {
                    item.SetChangeDurabilityEvent(OnChangeAnyDurability);
                    OnChangeAnyDurability( item, item.Durability );
                }
            }
            else
            {
                if(item == null && modType == CarModType.Body)
                    OnChangeBodyDurability( null, 0.0f );
            }
        }

        public void FinishModifications()
        {
            // This iterates a copy, so a listener may unregister itself from inside
            // OnFinishModification without disturbing the loop.
            System.Array.ForEach(listeners.ToArray(), ( listener ) => listener.OnFinishModification());
        }

        /// <summary>
        /// Empties the virtual container, then handles each filled socket: it zeroes health for a
        /// body, strips the mod's modifiers, clears the socket and destroys the item object.
        /// </summary>
        private void ClearSockets()
        {
            virtualItemContainer.ClearContainer();
            for(int i = 0; i < sockets.Length; i++)
            {
                if(sockets[ i ].CurrentItem != null)
                {
                    if(sockets[ i ].CurrentItem.ModType == CarModType.Body)
                    {
                        OnChangeBodyDurability(sockets[i].CurrentItem, 0);
                        sockets[i].CurrentItem.ClearChangeDurabilityEvent();
                    }
                    
                    // The item is kept in a local because takeOffForSocket sets the socket's item
                    // to null before Destroy is called.
                    Item tempItem = sockets[ i ].CurrentItem;
                    this.takeOffForSocket( sockets[ i ].CurrentItem, ref sockets[ i ] );
                    Destroy( tempItem );
                }
            }
        }

        public void Load( CarModSystemData data )
        {
            virtualItemContainer.ClearContainer();
            
            for(int i = 0; i < sockets.Length; i++)
            {
                sockets[ i ].CurrentItem = null;
            }

            virtualItemContainer.Load( data.carModItemsData );

            foreach(InventorySocket socket in virtualItemContainer.GetSockets())
            {
                if(socket.CurrentItem != null)
                {
                    // Each loaded item must be a CarModItem. Equip with a null bag leaves the item
                    // in the virtual container and only fills its socket.
                    this.Equip( socket.CurrentItem as CarModItem, null );
                }
            }
        }
    }
}
