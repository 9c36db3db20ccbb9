/*
 * Keeps the commander's career profile (names, alias, creation time, nationality and background
 * ids) in fields and mirrors them to one entry of the "Career" table. Load and LoadRuntime refill
 * the fields after the base load. OnBeforeSave copies them back before every save, and
 * CreateDefault blanks both the fields and the database. The property setters do not mark the data
 * changed, so AutoSave writes an edit only if something else set the flag or the save is forced.
 */
using UnityEngine;

public class PlayerCommander : BasePlayerSaveObject
{

	readonly string CAREER_DB_TABLE_NAME = "Career";
	/// <summary>
	/// This literal is the entry key stored in save files. Changing its spelling makes existing
	/// saves read back as "" and 0 defaults.
	/// </summary>
	readonly string CAREER_DB_ENTRY_NAME = "Commader";

    string firstName; public string FirstName { get { return firstName; } set { firstName = value; } }
	string middleName; public string MiddleName { get { return middleName; } set { middleName = value; } }
	string lastName; public string LastName { get { return lastName; } set { lastName = value; } }
	string alias; public string Alias { get { return alias; } set { alias = value; } }
	long careerCreated = 0;public long CareerCreated { get { return careerCreated; }  set { careerCreated = value; } }
	int nationalityId = 0; public int NationalityId { get { return nationalityId; } set { nationalityId = value; } }
	int careerBackgroundId = 0; public int CareerBackgroundId { get { return careerBackgroundId; } set { careerBackgroundId = value; } }


	/// <summary>
	/// base.Load may run CreateDefault, so reading the fields afterwards picks up either the loaded
	/// values or the fresh defaults.
	/// </summary>
	public override void Load(string path)
	{
        base.Load(path);
		InitLinkingObject();
    }

	/// <summary>
	/// Refills the fields from the file at path plus refNameReal that the base class just loaded.
	/// </summary>
	public override void LoadRuntime(string path,string refNameReal)
	{
		base.LoadRuntime(path, refNameReal);
		InitLinkingObject();
	}

	/// <summary>
	/// Absent values come back as "" for strings and 0 for the long and ints, through the defaults
	/// passed by the base getters.
	/// </summary>
	public void InitLinkingObject()
	{
		firstName = GetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "FirstName");
		middleName = GetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "MiddleName");
		lastName = GetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "LastName");
		alias = GetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "Alias");

		careerCreated = GetLong(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "CareerCreated");
		nationalityId = GetInt(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "NationalityId");
		careerBackgroundId = GetInt(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "CareerBackgroundId");
	}

	/// <summary>
	/// Runs inside the base Save after the target is redirected, so the current field values go
	/// into the file being written.
	/// </summary>
	protected override void OnBeforeSave()
	{
		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "FirstName", firstName);
		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "MiddleName", middleName);
		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "LastName", lastName);
		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "Alias", alias);
		SetLong(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "CareerCreated", careerCreated);
		Setint(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "NationalityId", nationalityId);
		Setint(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "CareerBackgroundId", careerBackgroundId);
	}

	/// <summary>
	/// Clear runs before the writes so no tables or entries from earlier data survive. Writing the
	/// blank values afterwards leaves the database holding a complete Career entry.
	/// </summary>
	public override void CreateDefault()
	{
		firstName= "";
		middleName= "";
		lastName = "";
		alias = "";
		careerCreated = 0;
		nationalityId = 0;
		careerBackgroundId = 0;

		Clear();

		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "FirstName", firstName);
		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "MiddleName", middleName);
		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "LastName", lastName);
		SetString(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "Alias", alias);
		SetLong(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "CareerCreated", careerCreated);
		Setint(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "NationalityId", nationalityId);
		Setint(CAREER_DB_TABLE_NAME, CAREER_DB_ENTRY_NAME, "CareerBackgroundId", careerBackgroundId);
		// Makes the next AutoSave write the defaults; when called from Load, Load sets the flag
		// again anyway.
		SetDataChanged();
	}
}
