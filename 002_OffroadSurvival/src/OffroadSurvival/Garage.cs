/*
 * Owns the player's car for the level and tracks whether it sits inside the garage trigger. Init
 * has to run before CurrentCar or RespawnCar are used, because it finds or creates the car and
 * caches its PlayerCarControl. Trigger enter and exit events flip the in-garage flag for any
 * collider whose object carries that component.
 */
using UnityEngine;

namespace OffroadSurvival
{
    public class Garage: MonoBehaviour
    {
        [SerializeField]
        private Transform spawnZone;
        [SerializeField]
        private GameObject carPrefab;

        private PlayerCarControl car;
        private bool carInGarage;

        public PlayerCarControl CurrentCar
        {
            get { return car; }
        }

        public bool IsCarInGarage
        {
            get { return carInGarage; }
        }

        public void Init()
        {
            // A car named "PlayerCar" that already exists is taken as it is; otherwise one is made.
            GameObject carObj = GameObject.Find("PlayerCar");
            if(carObj == null)
            {
                carObj = GameObject.Instantiate(carPrefab);
                GameData data = DataManager.Instance.GetCurrentData;
                // A zero saved position is read as no saved position, so the car starts at the
                // spawn zone. A stored position still takes the spawn zone's rotation.
                if (data.playerCarData.position != Vector3.zero)
                {
                    carObj.transform.position = data.playerCarData.position;
                    carObj.transform.rotation = spawnZone.transform.rotation;
                }
                else
                {                   
                    carObj.transform.position = spawnZone.position;
                    carObj.transform.rotation = spawnZone.rotation;
                }
            }            
            // The component is read from whichever object was found or created, so a found
            // "PlayerCar" must carry PlayerCarControl.
            car = carObj.GetComponent<PlayerCarControl>();
        }

        public void RespawnCar()
        {
            // Moves the existing car back to the spawn point without creating a new one.
            car.transform.position = spawnZone.position;
            car.transform.rotation = spawnZone.rotation;
        }

        private void OnTriggerEnter(Collider collider)
        {
            PlayerCarControl carScript = collider.GetComponent<PlayerCarControl>();
            // The flag only records inside or outside, so extra enter or exit events for the car
            // change nothing.
            if (carScript != null && !carInGarage)
            {
                carInGarage = true;
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            PlayerCarControl carScript = collider.GetComponent<PlayerCarControl>();
            if (carScript != null && carInGarage)
            {
                carInGarage = false;
            }
        }
    }
}
