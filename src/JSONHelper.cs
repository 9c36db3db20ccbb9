using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

/// <summary>
/// Reads and writes the JSON data files. Game data (file names like
/// "ShipsData/GridLayout/12.json") is read from StreamingAssets; user files (like
/// "LoadoutShipPartLayout\3.json") live under the save root.
/// </summary>
public static class JSONHelper
{
    /// <summary>
    /// The content tools write where LoadJSONAsObject reads: the project's StreamingAssets folder,
    /// which in the editor is Application.streamingAssetsPath whether toStreamingAssets is set or
    /// not. Enums are written by name, as the shipped files hold them.
    /// </summary>
    public static void SaveJSONObject(string filename, object obj, bool toStreamingAssets)
    {
        string path = Application.streamingAssetsPath + "/" + filename;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(obj, Formatting.Indented, new StringEnumConverter()));
    }

    /// <summary>
    /// Returns null when the file is missing or cannot be read.
    /// </summary>
    public static T LoadJSONAsObject<T>(string filename) where T : class
    {
        return LoadJSONFile<T>(Application.streamingAssetsPath + "/" + filename);
    }

    public static T LoadUserJSONAsObject<T>(string filename) where T : class
    {
        return LoadJSONFile<T>(PlayerManager.Inst.SaveInfo.saveDirectory + filename);
    }

    public static void DeleteUserJSON(string filename)
    {
        string path = PlayerManager.Inst.SaveInfo.saveDirectory + filename;
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    private static T LoadJSONFile<T>(string path) where T : class
    {
        if (!File.Exists(path))
        {
            return null;
        }
        try
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.LogWarning("Can't read " + path + " : " + e.Message);
            return null;
        }
    }
}
