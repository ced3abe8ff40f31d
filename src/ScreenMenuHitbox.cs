/*
 * Lets the mouse work a UI button through a collider: hovering the collider selects the linked
 * button in the event system, and releasing the "Mouse Click" input while still hovering sends
 * that button a submit event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScreenMenuHitbox : MonoBehaviour
{
    [Tooltip("The button that this hitbox corresponds to")]
    public GameObject button;
    [Tooltip("The Event System")]
    public EventSystem eventSystem;

    EventManagerScript eventManager;
    bool selected;

    private void Start()
    {
        selected = false;
        eventManager = eventSystem.GetComponent<EventManagerScript>();
    }

    private void Update()
    {
        // Clearing selected on exit and on disable keeps a click released away from the hitbox
        // from submitting the button.
        if (selected && eventManager.playerControls.GetButtonUp("Mouse Click"))
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.submitHandler);
        }
    }

    private void OnDisable()
    {
        selected = false;
    }

    private void OnMouseEnter()
    {
        eventSystem.SetSelectedGameObject(button);
        selected = true;
    }

    private void OnMouseExit()
    {
        eventSystem.SetSelectedGameObject(null);
        selected = false;
    }
}
