/*
 * Reports pointer down, up, enter and exit on this UI element as INTERACT_UI events. Each event
 * carries the interaction kind and the element's RectTransform, so a single listener can tell
 * elements apart.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractableUIElement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    RectTransform rectTransform;

    private void Awake()
    {
        // Cached once. If the object has no RectTransform this is null, and that null is then sent
        // with every event.
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        EventManager.TriggerEvent<INTERACTION, RectTransform>(EVENT.INTERACT_UI, INTERACTION.MOUSE_DOWN, rectTransform);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        EventManager.TriggerEvent<INTERACTION, RectTransform>(EVENT.INTERACT_UI, INTERACTION.MOUSE_UP, rectTransform);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        EventManager.TriggerEvent<INTERACTION, RectTransform>(EVENT.INTERACT_UI, INTERACTION.MOUSE_ENTER, rectTransform);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EventManager.TriggerEvent<INTERACTION, RectTransform>(EVENT.INTERACT_UI, INTERACTION.MOUSE_EXIT, rectTransform);
    }
}
