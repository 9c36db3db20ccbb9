/*
 * Databox value type recording one item transaction: time, item name, rarity, condition, quality
 * and type, the transaction kind, benefactor, currency, cost and amount. Its editor draw shows
 * none of these fields.
 */
using UnityEngine;
using Databox;
using GameData.Item;

public class TransactionRecordData : DataboxType
{
	public string Entrytime;
	public string ItemFullName;
	public ItemRarities ItemRarity;

	public ItemCondition ItemCondition;
	public ItemQuality ItemQuality;
	public ItemTypes ItemType;

	public string TransactionType;
	public string Benefactor;
	public string Currency;
	public int Cost;
	public int Amount;

	// Our draw function for the Databox Editor
	public override void DrawEditor(DataboxObject _databox)
	{
		using (new GUILayout.VerticalScope())
		{

		}
	}
}
