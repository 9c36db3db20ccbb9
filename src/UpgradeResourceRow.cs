/*
 * Shows one required item with its icon and an abbreviated amount. The amount is white when the
 * player holds that much of the item and red when not. ReloadRow can be called again later to
 * recheck.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeResourceRow : MonoBehaviour
{
	[SerializeField] private InventoryItemToggle resourceIcon;
	[SerializeField] private TextMeshProUGUI resourceValueText;
	
	private string itemID;
	private int value;

	public void SetupResorceRow(string itemIDIn, int valueIn)
	{
		this.itemID = itemIDIn;
		this.value = valueIn;

		resourceIcon.ItemId = itemID;
		resourceIcon.SetSprite();
		resourceIcon.SetNotify();
		resourceValueText.text = GetValueText(valueIn);

		resourceIcon.SetAllowItemTrackerOpenPopupLink(true);
		
		ReloadRow();
	}

	public void ReloadRow()
	{
		if(PlayerManager.Inst.Inventory.IsPlayerHasItem(itemID, value))
		{
			resourceValueText.color = Color.white;
		}
		else
		{
			resourceValueText.color = Color.red;
		}
	}

	private string GetValueText(int valueIn)
	{
		// Amounts below 10,000 print with group separators. Larger ones scale to k or m with two
		// truncated decimals: 12,345 gives 12.34k and 2,345,678 gives 2.34m.
		if(valueIn < 10000)
		{
			return value.ToString("N0");
		}
		else if (valueIn < 1000000)
		{
			var mok = value / 1000;
			var na = value % 1000;

			if(na < 10)
			{
				return mok.ToString("N0") + "k";
			}
			else
			{
				return mok.ToString("N0") + "." + $"{na / 10:00}" + "k";
			}
		}
		else
		{
			var mok = value / 1000000;
			var na = value % 1000000;

			if(na < 10)
			{
				return mok.ToString("N0") + "m";
			}
			else
			{
				return mok.ToString("N0") + "." + $"{na / 10000:00}" + "m";
			}
		}
	}
}
