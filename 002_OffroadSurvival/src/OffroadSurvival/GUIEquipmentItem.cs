/*
 * Lets an equipment icon be dragged with the pointer and returns it to its starting parent and
 * world position when the drag ends; it holds the item and icon given to Init and exposes its
 * equipment type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using OffroadSurvival;

namespace OffroadSurvival
{
public class GUIEquipmentItem : MonoBehaviour, IDragHandler, IEndDragHandler, IDragItem, IBeginDragHandler {
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private EquipmentType type;

    private EquipmentItem currentItem;
    Vector3 startPosition;
    Transform startParent;

    private bool successDragged;

    public EquipmentType EquipementType { get { return type; } }

    public EquipmentItem CurrentItem { get { return currentItem; } }

    public bool SuccessDragged { set { successDragged = value; } }

    public void Init(Sprite icon, EquipmentItem currentItem)
    {
        itemIcon.sprite = icon;
        this.currentItem = currentItem;
    }

    public void Clear()
    {

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPosition = transform.position;
        startParent = transform.parent;
        // Raycasts are turned off so the pointer can reach the drop target under the dragged icon.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        // The icon is reparented to the GUIController's transform with its world position kept, so
        // it is out of its slot while dragged.
        transform.SetParent(GUIController.Instance.transform, true);
        successDragged = false;
    }
	
	public void OnDrag(PointerEventData eventData)
    {
        this.transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        Debug.Log("End drag. Current parent: " + transform.parent.name);
        // Parent and world position are restored whatever the drop did.
        transform.SetParent(startParent);
        transform.position = startPosition;
    }

    public void OnFinishDrag(bool success)
    {
    }
}
}
