using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
    // Базовый класс помощник выполнению задания. Его будет содержать каждое задание,
    // но для каждого задания будет свой класс helper, так как в разных заданиях, разный процесс выполнения
    public class MissionHelper : MonoBehaviour
    {
        [SerializeField]
        protected MissionInfo info;

        [SerializeField]
        private float searchRadius;

        // Какое задание содержит помощник
        public string MissionTag => info.tag;
        // Радиус, в котором срабатывает сообщение о задании
        public float Radius => searchRadius;

        /// <summary>
        /// Lets a helper built at runtime get its MissionInfo, which MissionTag reads.
        /// </summary>
        public void SetMissionInfo(MissionInfo info)
        {
            this.info = info;
        }

        // Активируем задание, нужно переопределить в наследниках
        public virtual void Activate(float progress, System.Action<float> onUpdateProgress)
        {
            Debug.LogWarning("MissionHelper activate in base class! Forgot override?");
        }
        // Деактивируем задание, нужно переопределить в наследниках
        public virtual void Deactivate()
        {
            Debug.LogWarning("MissionHelper deactivate in base class! Forgot override?");
        }
    }
}
