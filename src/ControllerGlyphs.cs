using System;
using UnityEngine;
using Rewired;

/// <summary>
/// Holds the glyph sprites of each joystick type, set in the inspector, and looks them up for
/// ShowControllerGlyphs through the one instance in the scene.
/// </summary>
public class ControllerGlyphs : MonoBehaviour
{
	[Serializable]
	public class Glyph
	{
		public int elementIdentifierId;
		public Sprite sprite;
		public Sprite spritePositive;
		public Sprite spriteNegative;
	}

	[Serializable]
	public class ControllerEntry
	{
		// The joystick's hardware type Guid as text, since the inspector cannot hold a Guid
		public string hardwareTypeGuid;
		public Glyph[] glyphs;
	}

	public ControllerEntry[] controllers;
	static ControllerGlyphs instance;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Returns the sprite for this element and axis range of the joystick type, or null when there
	/// is no instance, no entry or no sprite for it.
	/// </summary>
	public static Sprite GetGlyph(Guid joystickGuid, int elementIdentifierId, AxisRange axisRange)
	{
		if(instance == null || instance.controllers == null)
			return null;

		foreach(ControllerEntry controller in instance.controllers)
		{
			if(controller.glyphs == null || !string.Equals(controller.hardwareTypeGuid, joystickGuid.ToString(), StringComparison.OrdinalIgnoreCase))
				continue;

			foreach(Glyph glyph in controller.glyphs)
			{
				if(glyph.elementIdentifierId != elementIdentifierId)
					continue;

				if(axisRange == AxisRange.Positive)
					return glyph.spritePositive;
				if(axisRange == AxisRange.Negative)
					return glyph.spriteNegative;
				return glyph.sprite;
			}
		}
		return null;
	}
}
