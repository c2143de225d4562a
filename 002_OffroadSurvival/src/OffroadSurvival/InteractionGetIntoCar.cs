/*
 * Binds the get-into-car interaction to one PlayerCarControl. Compare is true only for a collider
 * whose object has that same component.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class InteractionGetIntoCar : Interaction
    {
        public PlayerCarControl carControl;
        
        public InteractionGetIntoCar(PlayerCarControl car)
            : base()
        {
            InteractionType = InteractionType.GetIntoCar;
            carControl = car;
        }

        public override bool Compare(Collider other)
        {
            PlayerCarControl car = other.gameObject.GetComponent<PlayerCarControl>();
            return car == carControl;
        }
    }
}
