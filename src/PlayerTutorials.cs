/*
 * Tracks tutorial completion in a dictionary. Load fills it from the Tutorials table, and
 * OnBeforeSave writes it back as one IsCompleted bool per tutorial id. Load or CreateDefault must
 * run before any query, since the dictionary starts null.
 */
using System.Collections.Generic;
using System.Linq;

public class PlayerTutorials : BaseAccountManager
{
    Dictionary<string, bool> tutorials;
    private readonly string tutorialsTableName = "Tutorials";
    private readonly string tutorialsValueName = "IsCompleted";

    public override void Load(string path)
    {
        base.Load(path);

        tutorials = new Dictionary<string, bool>();
        if (IsDatabaseContainTable(tutorialsTableName))
        {
            foreach (string entry in GetEntryList(tutorialsTableName))
            {
                tutorials.Add(entry, GetBool(tutorialsTableName, entry, tutorialsValueName));
            }
        }
    }

    public override void CreateDefault()
    {
        Clear();
        tutorials = new Dictionary<string, bool>();
        AddDatabaseTable(tutorialsTableName);
        isDataChanged = true;
        AutoSave(false);
    }

    public bool IsAnyTutorialCompleted()
    {
        return tutorials.Any(x => x.Value == true);
    }

    public bool IsTutorialCompleted(string tutorialId)
    {
        // Unknown ids count as not completed.
        return tutorials.ContainsKey(tutorialId) && tutorials[tutorialId];
    }

    public void SetTutorialCompleted(string tutorialId)
    {
        if(tutorials.ContainsKey(tutorialId))
        {
            tutorials[tutorialId] = true;
        }
        else
        {
            tutorials.Add(tutorialId, true);       
        }     
        // Only the dictionary changes here; the table is written in OnBeforeSave.
        isDataChanged = true;
    }

    protected override void OnBeforeSave()
    {
        // Entries are only set, never removed, so every tutorial loaded or marked since the last
        // reset is written.
        foreach(var tutorial in tutorials)
        {
            SetBool(tutorialsTableName, tutorial.Key, tutorialsValueName, tutorial.Value);
        }
    }
}
