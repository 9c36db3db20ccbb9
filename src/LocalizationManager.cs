/*
 * Wraps a Unity Localization string table behind a static instance. Awake stores the table and
 * subscribes to its changes, GetLocalizedValue looks keys up in whichever table is current, and
 * SetLocalizedValue writes values through GameDataCenter.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

public class LocalizationManager : MonoBehaviour
{
    [SerializeField] private LocalizedStringTable _dynamicLocalizedStringTable;
    public static LocalizationManager Inst;

    private readonly string refName = "localization";
    private const string tableName = "Localization";
    private string missingTextString = " Localized text not found";
    private string currentLanguage = "English";
    private bool isReady = false;
    private StringTable _currentStringTable;

    /// <summary>
    /// Only the first instance becomes Inst, but every instance still subscribes and marks itself
    /// ready.
    /// </summary>
    private void Awake()
    {
      
        if (Inst == null)
        {
            Inst = this;

        }


        // The handler replaces the cached table whenever the localized table changes, for example
        // on a locale switch.
        _dynamicLocalizedStringTable.TableChanged += OnTableChanged;
        _currentStringTable = _dynamicLocalizedStringTable.GetTable();

        isReady = true;
    }




    /// <summary>
    /// Returns the key itself when the table has no shared data or the key has no id (0). Returns
    /// an empty string, with a warning, when the id exists but this table has no entry for it or
    /// the entry resolves to null.
    /// </summary>
    public string GetLocalizedValue(string key)
    {
        if (_currentStringTable.SharedData == null)
        {
            return key;
        }
        long id = _currentStringTable.SharedData.GetId(key);
        if (id != 0)
        {
            var localizedString = _currentStringTable.GetEntry(id);


            if (localizedString != null)
            {

                var Str = localizedString.GetLocalizedString();
                if (Str != null)
                {
                    return Str;
                }
                else
                {
                    Debug.LogWarning("empty  locStr: " + key + missingTextString);
                    return "";
                }

            }
            else
            {
                Debug.LogWarning("empty : " + key + missingTextString);
                return "";
            }

        }
        return key;
    }

    public void SetLocalizedValue(string key, string value)
    {
        // Writes under "localization" and "Localization" for currentLanguage, which stays
        // "English" here, then saves immediately.
        GameDataCenter.Inst.SetString(refName, key, tableName, currentLanguage, value);
        GameDataCenter.Inst.Save(refName);
    }

    public bool GetIsReady() { return isReady; }
    private void OnTableChanged(StringTable stringTable)
    {
        _currentStringTable = stringTable;
    }

}
