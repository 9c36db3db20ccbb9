/*
 * Lets one color picker edit two stored colours, with currentColorIndex choosing which one picker
 * changes are written to. Selecting a slot loads its colour into the picker, and every change is
 * stored and forwarded to the registered callback.
 */
using System;
using Tayx.Graphy.CustomizationScene;
using UnityEngine;

public class ShipyardColorPicker : G_CUIColorPicker
{
	private Color _color1 = new Color32(255, 0, 0, 128);
	private Color _color2 = new Color32(255, 0, 0, 128);

	private int currentColorIndex = 0;
	public int CurrentColorIndex => currentColorIndex;

	public Color Color1
	{
		get => _color1;
		set => _color1 = value;
	}

	public Color Color2
	{
		get => _color2;
		set => _color2 = value;
	}

	private Action<Color> _onChangeColor;

	protected override void Start()
	{
		// Routes picker value changes into OnValueChange, which writes the colour selected by the
		// index.
		SetOnValueChangeCallback(OnValueChange);
	}

	/// <summary>
	/// Create change color action if the color value was changed
	/// </summary>
	/// <param name="onChangeColor"></param>
	public void SetOnChangeColorCallback(Action<Color> onChangeColor)
	{
		_onChangeColor = onChangeColor;
	}

	public void OnSelectColor1(bool isOn)
	{
		if (isOn)
		{
			// Only the toggle turning on switches slots, so the other toggle turning off does not
			// reload the picker.
			OnSwitchColor(0);
		}
	}

	public void OnSelectColor2(bool isOn)
	{
		if (isOn)
		{
			OnSwitchColor(1);
		}
	}

	public Color GetCurrentSelectColor()
	{
		// Any index other than 1 reads as the first colour.
		return currentColorIndex switch
		{
			0 => _color1,
			1 => _color2,
			_ => _color1
		};
	}

	private void OnSwitchColor(int colorIndex)
	{
		currentColorIndex = colorIndex;
		switch (currentColorIndex)
		{
			case 0:
				Setup(_color1);
				break;
			case 1:
				Setup(_color2);
				break;
		}
	}

	private void OnValueChange(Color value)
	{
		switch (currentColorIndex)
		{
			case 0:
				_color1 = value;
				break;
			case 1:
				_color2 = value;
				break;
		}

		// Forwarded after the slot is updated, so the callback can read either colour and see the
		// new value.
		_onChangeColor?.Invoke(value);
	}
}
