/*
 * Keeps officer records in a key-value store inherited from BaseWorldManager, with one entry per
 * officer in the Officers table keyed by a numeric string UUID, plus a counter in the Caches
 * table. Awake registers the instance in the static Inst field, Load restores the counter, and Add
 * takes a fresh UUID from the counter before writing a new officer's fields. Set rewrites every
 * field of a record, the two lookups rebuild a save object by scanning the entry list, and Remove
 * deletes one entry. CreateDefault clears the store and resets the counter to zero.
 */
#nullable enable
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfficerWorldManager : BaseWorldManager
{
	private readonly string OFFICER_CACHE_DB_TABLE_NAME = "Caches";
	private readonly string OFFICER_CACHE_DB_ENTRY_NAME = "OfficerSaveData";

	private readonly string OFFICER_DB_TABLE_NAME = "Officers";

	public static OfficerWorldManager? Inst;
	/// <summary>
	/// Next UUID to hand out; every change is mirrored into Caches/OfficerSaveData/lastUuid so
	/// numbering carries on after a reload.
	/// </summary>
	private int lastUuid;

	private void Awake()
	{
		Inst = this;
		this.InitData("OfficerWorld");
	}
	
	public override void Load(string path)
	{
		base.Load(path);

		// A store with no saved counter starts numbering from 0.
		this.lastUuid = this.GetInt(this.OFFICER_CACHE_DB_TABLE_NAME, this.OFFICER_CACHE_DB_ENTRY_NAME, "lastUuid", 0);
	}

	/// <summary>
	/// Builds a level-1 save with zeroed stats for the given officer definition, writes each field
	/// under a new UUID and returns the object; every call uses up a UUID, even when an entry with
	/// the same BaseID already exists.
	/// </summary>
	public GameData.Officers.OfficerSaveData Add(OfficersData officer)
	{
		GameData.Officers.OfficerSaveData officerSave = new GameData.Officers.OfficerSaveData
		{
			BaseID = officer.ID,

			CurrentEXP = 0,
			VictoryPoint = 0,
			CurrentLevel = 1,
			CurrentRelationship = 0,
			UUID = this.GenerateUUID()
		};

		// Only the first chapter entry is seeded; with no chapter data the lists are left as the
		// save object creates them.
		if (officer.ChapterDatas.Count > 0)
		{
			officerSave.ChapItems.Add(officer.ChapterDatas[0].ItemId);
			officerSave.Chapters.Add(officer.ChapterDatas[0].ChapterLocalID);
			officerSave.ChapterHeader.Add(officer.ChapterDatas[0].HeaderLocalID);
		}

		string uuid = officerSave.UUID;
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "BaseID", officer.ID);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentEXP", 0);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "VictoryPoint", 0);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentLevel", 1);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentRelationship", 0);
		// The stored keys "ChapHeader" and "Chapter" differ from the property names; both lookups
		// read the same keys back.
		this.SetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "ChapItems", officerSave.ChapItems);
		this.SetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "ChapHeader", officerSave.ChapterHeader);
		this.SetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "Chapter", officerSave.Chapters);

		return officerSave;
	}

	/// <summary>
	/// Overwrites all eight fields under the save's UUID without touching the counter, so it writes
	/// whatever UUID the object carries.
	/// </summary>
	public void Set(GameData.Officers.OfficerSaveData officerSave)
	{
		string uuid = officerSave.UUID;
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "BaseID", officerSave.BaseID);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentEXP", officerSave.CurrentEXP);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "VictoryPoint", officerSave.VictoryPoint);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentLevel", officerSave.CurrentLevel);
		this.Setint(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentRelationship", officerSave.CurrentRelationship);
		this.SetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "ChapItems", officerSave.ChapItems);
		this.SetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "ChapHeader", officerSave.ChapterHeader);
		this.SetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "Chapter", officerSave.Chapters);
	}

	public GameData.Officers.OfficerSaveData? FindOfficerByBaseID(int officerId)
	{
		ICollection<string> uuids = this.GetEntryList(this.OFFICER_DB_TABLE_NAME);
		// Returns the first entry whose stored BaseID matches, in the order the entry list yields
		// them; a missing BaseID reads as 0, so asking for 0 also matches such an entry.
		foreach (string? uuid in uuids)
		{
			if (this.GetInt(this.OFFICER_DB_TABLE_NAME, uuid, "BaseID", 0) == officerId)
			{
				return new GameData.Officers.OfficerSaveData
				{
					BaseID = this.GetInt(this.OFFICER_DB_TABLE_NAME, uuid, "BaseID", 0),

					CurrentEXP = this.GetInt(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentEXP", 0),
					VictoryPoint = this.GetInt(this.OFFICER_DB_TABLE_NAME, uuid, "VictoryPoint", 0),
					CurrentLevel = this.GetInt(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentLevel", 0),
					CurrentRelationship = this.GetInt(this.OFFICER_DB_TABLE_NAME, uuid, "CurrentRelationship", 0),
					ChapItems = this.GetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "ChapItems"),
					ChapterHeader = this.GetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "ChapHeader"),
					Chapters = this.GetStringList(this.OFFICER_DB_TABLE_NAME, uuid, "Chapter"),
					UUID = uuid
				};
			}
		}
		return null;
	}
	
	public GameData.Officers.OfficerSaveData? GetOfficerSaveByUUID(string uuid)
	{
		ICollection<string>? uuids = this.GetEntryList(this.OFFICER_DB_TABLE_NAME);
		// Without an officer table there is nothing to match.
		if (uuids == null)
		{
			return null;
		}

		foreach (string? id in uuids)
		{
			if (id == uuid)
			{
				return new GameData.Officers.OfficerSaveData
				{
					BaseID = this.GetInt(this.OFFICER_DB_TABLE_NAME, id, "BaseID", 0),

					CurrentEXP = this.GetInt(this.OFFICER_DB_TABLE_NAME, id, "CurrentEXP", 0),
					VictoryPoint = this.GetInt(this.OFFICER_DB_TABLE_NAME, id, "VictoryPoint", 0),
					CurrentLevel = this.GetInt(this.OFFICER_DB_TABLE_NAME, id, "CurrentLevel", 0),
					CurrentRelationship = this.GetInt(this.OFFICER_DB_TABLE_NAME, id, "CurrentRelationship", 0),
					ChapItems = this.GetStringList(this.OFFICER_DB_TABLE_NAME, id, "ChapItems"),
					ChapterHeader = this.GetStringList(this.OFFICER_DB_TABLE_NAME, id, "ChapHeader"),
					Chapters = this.GetStringList(this.OFFICER_DB_TABLE_NAME, id, "Chapter"),
					UUID = id
				};
			}
		}
		return null;

	}

	public void Remove(string uuid)
	{
		this.RemoveEntry(this.OFFICER_DB_TABLE_NAME, uuid);
	}

	private string GenerateUUID()
	{
		// The post-increment hands out the old value: with lastUuid at 5 this returns "5" and
		// stores 6, so the next call yields "6".
		int newUuid = this.lastUuid++;
		this.Setint(this.OFFICER_CACHE_DB_TABLE_NAME, this.OFFICER_CACHE_DB_ENTRY_NAME, "lastUuid", this.lastUuid);
		return newUuid.ToString();
	}

	public override void CreateDefault()
	{
		this.lastUuid = 0;
		this.Clear();
		// Written after Clear so the store ends up holding a counter of 0.
		this.Setint(this.OFFICER_CACHE_DB_TABLE_NAME, this.OFFICER_CACHE_DB_ENTRY_NAME, "lastUuid", this.lastUuid);
	}
}
