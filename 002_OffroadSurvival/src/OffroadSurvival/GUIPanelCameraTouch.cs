using UnityEngine;
using UnityEngine.EventSystems;

namespace OffroadSurvival
{
	/// <summary>
	/// Панель на GUI, обеспечивающая управление камерой мышью/тачем
	/// </summary>
	public class GUIPanelCameraTouch : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		//вектор, текущей разницы позиций между кликом и текущей разницей
		private Vector2 currentDelta;
		//контроллер камеры, которая управляет
		private PlayerCameraControl cameraControl;

		/// <summary>
		/// Инициализация стартовых параметров
		/// </summary>
		/// <param name="cameraControl"></param>
		public void Init(PlayerCameraControl cameraControl)
		{
			this.cameraControl = cameraControl;
		}

		//перемещение
		public void OnDrag(PointerEventData eventData)
		{
			currentDelta = eventData.position - eventData.pressPosition;
			UpdateDelta();
		}
		//окончание перемещения
		public void OnEndDrag(PointerEventData eventData)
		{
			currentDelta = Vector2.zero;
			UpdateDelta();
		}
		//обновление текущей дельты
		private void UpdateDelta()
		{
			// A drag across the full screen width turns the camera 360 degrees; the end of a drag
			// resets the override to zero.
			float delta = (currentDelta.x / Screen.width) * 360f;
			cameraControl.SetOverrideAngle(delta);
		}
	}
}
