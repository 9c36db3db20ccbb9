/*
 * Drives one entry in a ship list: its name, a selection toggle, and a radar image loaded by ship
 * frame id.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShipPortraitTemplate : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI nameText;
	[SerializeField] private Toggle toggle;

	[SerializeField] private Image shipBlueprint;

	public void SetText(string text)
	{
		nameText.text = text;
	}

	public void Select()
	{
		toggle.isOn = true;
	}

	public void AddToggleListener(UnityAction<bool> callback)
	{
		toggle.onValueChanged.AddListener(callback);
	}

	public void SetShipRadarImg(int shipFrameId)
	{
		// The path is built from the prefab id that AirframesManager returns; if no sprite is at
		// that path, Resources.Load returns null and the image is left without a sprite.
		var imgSprite = Resources.Load<Sprite>("AirshipRadar/T_Radar_" + AirframesManager.Inst.GetPrefabsidByID(shipFrameId));
		shipBlueprint.sprite = imgSprite;
	}

	public void SetActiveShip()
	{
		// No method here restores the original colours after this gold tint.
		nameText.color = GlobalData.GetColorPalette(EColorPalette.gold);
		shipBlueprint.color = GlobalData.GetColorPalette(EColorPalette.gold);
	}
}
