using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    /// <summary>
    /// Mission whose progress comes from a MissionHelper placed in the current scene.
    /// </summary>
    public class MissionScene : Mission
    {
        private MissionHelper helper;
        private float progress;

        public MissionScene(MissionInfo info, bool isStory) : base(info, isStory)
        {
        }

        /// <summary>
        /// Location, Radius and GetMissionZone read the helper directly, so they throw when no
        /// helper is set.
        /// </summary>
        public Vector3 Location => helper.transform.position;
        public float Radius => helper.Radius;
        public MissionHelper Helper => helper;

        public void SetHelper(MissionHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Clears the helper first so the deactivation triggered below does not call into a helper
        /// being unloaded.
        /// </summary>
        public void ClearHelper()
        {
            helper = null;
            // Если миссия была активна, то надо её деактивировать, чтобы сохранить прогресс
            if (state == MissionState.Actived)
            {
                DeactivateMission();
            }
        }

        protected override void OnMissionActivated()
        {
            if (helper != null)
            {
                // Passes the saved progress, so helpers restore what was already done.
                helper.Activate(progress, UpdateProgress);
            }
        }

        protected override void OnMissionDeactivated()
        {
            if (helper != null)
            {
                helper.Deactivate();
            }
        }

        // Метод будет вызываться Helper'ом со своим прогрессом миссии (от 0 до 1)
        private void UpdateProgress(float progress)
        {
            this.progress = progress;

            Debug.Log("Update progress for mission " + info.tag + " to " + progress);

            DataManager.Instance.UpdateMissionProgress(info.tag, progress);

            // Если достигли достаточного прогресса, то помечаем миссию завершенной
            if (progress >= 0.9999f)
            {
                MissionManager.Instance.FinishMission(info.tag, true);
            }
        }

        // Метод будет вызываться Mission'ом, чтобы получить актуальную позицию и радиус последней созданного хелпера
        public override bool GetMissionZone(out Vector3 location, out float radius)
        {
            location = helper.transform.position;
            radius = helper.Radius;
            return true;
        }

        public override void LoadFromData(MissionData data)
        {
            state = data.state;
            progress = data.progress;
        }

        public override void SaveToData(MissionData data)
        {
            data.state = state;
            data.progress = progress;
        }
    }
}
