/*
 * Runs a third-person follow camera. At Start the main camera is parented to this object and
 * placed at cameraOrigin's pose. Each frame, Update takes the direction from the target to that
 * origin. LateUpdate rotates that direction by a smoothed override angle, pulls the camera in
 * front of obstacles, averages the last three goals and eases the camera toward them. Driving a
 * car hands the camera to a CameraManager until ApplyPlayerCamera takes it back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OffroadSurvival
{
    public class PlayerCameraControl : MonoBehaviour
    {
        [SerializeField] private float cameraMinDistance;
        private float cameraDefDistance;
        [SerializeField]
        private float cameraStreetDistance;
        [SerializeField]
        private float cameraHomeDistance;
        [SerializeField] private float cameraCorrectSpeed;
        [SerializeField] private Transform cameraOrigin;
        [SerializeField] private Transform target;
    
        private Transform cameraTransform;
        private Vector3 toCameraDirect;
        private float currentOverrideAngle;
        private float targetOverrideAngle;
        private float oldDefDistance;
        private Vector3 targetPosition;

        private bool isInHome = false;
        private bool isDeath = false;

        private float deathDistanceFactor = 3.0f;
    
        private List<Vector3> cameraHistory = new List<Vector3>();

        private void Awake()
        {
            cameraDefDistance = cameraStreetDistance;
        }

        private void Start()
        {
            Camera camera = Camera.main;
            if(camera == null)
            {
                Debug.LogError("Camera not found! Check tag for main camera!");
                return;
            }

            camera.transform.SetParent(this.transform, true);
            camera.transform.position = cameraOrigin.position;
            camera.transform.rotation = cameraOrigin.rotation;
            // The origin object is only hidden; Update keeps reading its position.
            cameraOrigin.gameObject.SetActive(false);
        
            cameraTransform = camera.transform;
        }

        private void Update()
        {
            // The direction is rebuilt from scratch each frame, so the override rotation applied
            // in LateUpdate never accumulates.
            toCameraDirect = cameraOrigin.position - target.position;
            toCameraDirect.Normalize();
        }

        void LateUpdate()
        {
            // The angle moves a fraction deltaTime*5 of the remaining gap per frame, which is
            // about one twelfth at 60 fps.
            currentOverrideAngle = Mathf.Lerp(currentOverrideAngle, targetOverrideAngle, Time.deltaTime * 5);
            Quaternion quaternion = Quaternion.AngleAxis(currentOverrideAngle, Vector3.up);
            toCameraDirect = quaternion * toCameraDirect;
            
            RaycastHit hit = new RaycastHit();
            Vector3 targetCamera = target.transform.position + toCameraDirect * GetNeedCameraDistance();

            // Everything except the Helpers layer blocks the camera.
            LayerMask lm = ~(1 << LayerMask.NameToLayer("Helpers"));
            bool find = Physics.Linecast(target.transform.position, targetCamera, out hit, lm);
            
            // A hit that is not the player pulls the camera to half the hit distance, but no
            // nearer than cameraMinDistance. A hit at 4 with a minimum of 3 gives 3 instead of 2.
            if(find && hit.collider.GetComponent<PlayerControl>() == null)
                targetCamera = target.transform.position + toCameraDirect * Mathf.Max(hit.distance * 0.5f, cameraMinDistance);

            cameraHistory.Add(targetCamera);

            // Averaging the last three goals damps single-frame jumps from the obstacle check.
            if(cameraHistory.Count > 3)
                cameraHistory.RemoveAt(0);
            
            Vector3 avTarget = Vector3.zero;
            foreach(Vector3 v in cameraHistory)
            {
                avTarget += v;
            }

            avTarget /= cameraHistory.Count;

            targetPosition = avTarget;
            
            cameraTransform.position =
                Vector3.Slerp(cameraTransform.position, targetPosition, Time.deltaTime * 5);
            cameraTransform.LookAt(target.position);
        }

        public void DeathCamera()
        {
            isDeath = true;
        }

        public void Respawn()
        {
            isDeath = false;
        }

        public void ApplyCarCamera(Transform carTransform)
        {
            // Dropping the old goals keeps stale player-camera positions out of the average when
            // control returns.
            cameraHistory.Clear();
            
            Camera camera = Camera.main;
            camera.transform.SetParent(null, true);
            camera.GetComponent<CameraManager>().TurnOn(carTransform);
        }

        public void ApplyPlayerCamera()
        {
            Camera camera = Camera.main;
            camera.GetComponent<CameraManager>().TurnOff();
            camera.transform.SetParent(this.transform, true);
            camera.transform.position = cameraOrigin.position;
            camera.transform.rotation = cameraOrigin.rotation;
            cameraOrigin.gameObject.SetActive(false);
        
            cameraTransform = camera.transform;
        }

        public void SetOverrideAngle(float angle)
        {
            targetOverrideAngle = Mathf.Clamp(angle, -179, 179);
        }

        public void ApplyCameraInHome(bool isInHome)
        {
            this.isInHome = isInHome;
        }

        private float GetNeedCameraDistance()
        {
            // Death takes priority over being at home; a street distance of 6 gives 18 while dead.
            if(isDeath)
                return cameraStreetDistance * deathDistanceFactor;
            if(isInHome)
                return cameraHomeDistance;
            return cameraStreetDistance;
        }
    }
}
