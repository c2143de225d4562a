/*
 * Binds a garage interaction to one Garage and matches colliders that carry that same Garage
 * component.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class InteractionGarage : Interaction
    {
        public Garage garage;
        
        public InteractionGarage(Garage garage)
            : base()
        {
            InteractionType = InteractionType.Garage;
            this.garage = garage;
        }

        public override bool Compare(Collider other)
        {
            Garage garage = other.gameObject.GetComponent<Garage>();
            return garage == this.garage;
        }
    }
}
