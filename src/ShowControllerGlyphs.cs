using UnityEngine;
using Rewired;
using UnityEngine.UI;

/// <summary>
/// Shows the binding for one named action, as a sprite when the last used device is a joystick and
/// as key text otherwise, refreshed every frame.
/// </summary>
public class ShowControllerGlyphs : MonoBehaviour
{
	public string showGlyphHelpForAction;
	public bool axis;
	public bool axisPositive;
	public Image image;
	public Text text;
	Player playerControls;
	// Use this for initialization
	void Start()
	{
		// Only player 0 is read; GetKeyboardKey uses this cached player while ShowGlyphs looks it
		// up again each frame.
		playerControls = ReInput.players.GetPlayer(0);
		// Needs children named "ControllerPrompt" and "KeyboardPrompt", the latter with a Text as
		// its first child; any inspector values for image and text are overwritten here.
		image = transform.Find("ControllerPrompt").GetComponent<Image>();
		text = transform.Find("KeyboardPrompt").GetChild(0).GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update()
	{
		ShowGlyphs();
	}
	void ShowGlyphs()
	{
		// Get the player and the last active controller
		Player p = ReInput.players.GetPlayer(0);
		// Null when no device has been used recently, so a fallback is picked below.
		Controller controller = p.controllers.GetLastActiveController();
		if(controller == null)
		{
			// No controller has had any activity in the last few seconds
			
			// See if any joysticks are connected and show that controller's prompts
			if(p.controllers.joystickCount > 0)
			{
				controller = p.controllers.Joysticks[0];
			}
			else
			{
				// No joysticks
				// Just use the Keyboard
				controller = p.controllers.Keyboard;
			}
		}
		
		// An empty action name leaves the prompts as they were last shown rather than hiding them.
		if(!string.IsNullOrEmpty(showGlyphHelpForAction))
		{
			InputAction action = ReInput.mapping.GetAction(showGlyphHelpForAction);
			if(action != null)
			{
				ShowGlyphHelp(p, controller, action);
			}
		}
	}
	void ShowGlyphHelp(Player p, Controller controller, InputAction action)
	{
		if (p == null || controller == null || action == null)
			return; // no action to display
		// Lookup the ActionElementMap
		// This method will return the ActionElementMap with the highest priority

		ActionElementMap aem = p.controllers.maps.GetFirstAxisMapWithAction(controller, action.id, true);
		// Axis maps are tried first so an axis binding wins over a button binding on the same
		// controller.
		if(aem == null)
		{
			aem = p.controllers.maps.GetFirstElementMapWithAction(controller, action.id, true);
		}
		if(aem == null)
		{
			Debug.Log("Nothing was mapped on this controller for this Action: " + controller.name);
			// Nothing was mapped on this controller for this Action
			return;
		}

		AxisRange axisRange = AxisRange.Full;
		if(axis)
		{
			if(axisPositive)
			{
				axisRange = AxisRange.Positive;
			}
			else
			{
				axisRange = AxisRange.Negative;
			}
		}

		// Every device that is not a joystick, including the mouse, falls into the text branch and
		// shows keyboard keys.
		if(controller.type != ControllerType.Joystick)
		{
			// Just display the text of the binding

			image.gameObject.SetActive(false);
			text.transform.parent.gameObject.SetActive(true);
			text.text = GetKeyboardKey(axis, axisRange);	// get the element name
		}
		else
		{
			text.transform.parent.gameObject.SetActive(false);
			// Try to find a Sprite for this controller element
			Sprite sprite = ControllerGlyphs.GetGlyph((controller as Joystick).hardwareTypeGuid, aem.elementIdentifierId, axisRange);
			if(sprite == null)
			{
				Debug.Log("Could not find a glyph for controller element " + aem.elementIdentifierId);

				
				// Could not get the glyph Sprite.
				image.gameObject.SetActive(false);
				// The keyboard prompt was already hidden above, so nothing is shown for this
				// action.
				return;
			}

			// Set the image sprite and show the image
			image.sprite = sprite;
			image.gameObject.SetActive(true);
		}
	}
	string GetKeyboardKey(bool axis, AxisRange axisRange)
	{
		string result = string.Empty;

		// The last matching keyboard map wins, because each match overwrites result; with none it
		// stays empty.
		foreach(ActionElementMap aem in playerControls.controllers.maps.ButtonMapsWithAction(ControllerType.Keyboard, showGlyphHelpForAction, false))
		{
			InputAction action = ReInput.mapping.GetAction(aem.actionId);

			if(action == null)
				continue;

			if(aem.keyCode == KeyCode.None)
				continue;

			string keyName = action.descriptiveName;

			string elementIdentifierName = aem.keyCode.ToString();
			if(aem.modifierKey1 != ModifierKey.None)
				elementIdentifierName += " + " + aem.modifierKey1.ToString();
			if(aem.modifierKey2 != ModifierKey.None)
				elementIdentifierName += " + " + aem.modifierKey2.ToString();
			if(aem.modifierKey3 != ModifierKey.None)
				elementIdentifierName += " + " + aem.modifierKey3.ToString();


			if(action.type == InputActionType.Axis)
			{
				if(aem.axisContribution == Pole.Positive)
				{
					// keyName is set but never read; only the key and modifier text reaches the
					// prompt.
					keyName = !string.IsNullOrEmpty(action.positiveDescriptiveName) ? action.positiveDescriptiveName : action.descriptiveName + " +";
					// With axis set, only bindings on the requested pole are kept, so a positive
					// prompt skips the key that pushes negative.
					if(axis && axisRange != AxisRange.Positive)
					{
						continue;
					}
				}
				else
				{
					keyName = !string.IsNullOrEmpty(action.negativeDescriptiveName) ? action.negativeDescriptiveName : action.descriptiveName + " -";
					if(axis && axisRange != AxisRange.Negative)
					{
						continue;
					}
				}
			}
			
			result = elementIdentifierName;
		}

		// Shortens KeyCode names, e.g. "UpArrow" becomes "Up", "Escape" becomes "Esc" and
		// "Keypad5" becomes "Num 5".
		result = result.Replace("Arrow", string.Empty);
		result = result.Replace("ape", string.Empty);
		result = result.Replace("Keypad", "Num ");

		return result;
	}
}
