// The Databox assets a scene gives its data centers: assets/Databox/<data center type>/<name>.json is the database file of the
// DataboxObject named <name> (databoxDict); a folder assets/Databox/<data center type>/<manager>/ is the DataboxObjectManager
// named <manager> (databoxManagerDict), each <id>.json in it the file of its DataboxObject <id>. Files are read from dataPath.
using System.IO;
using System.Linq;
using System.Reflection;
using Databox;
using UnityEngine;

public static class DataAssets
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static void Fill(object component)
    {
        if (!(component is DataCenterDatabox center)) return;
        string dir = Path.Combine(Application.dataPath, "Databox", center.GetType().Name);
        if (!Directory.Exists(dir)) return;

        var objects = Field<NameDataboxObjectDictionary>(center, "databoxDict");
        foreach (var file in Files(dir))
            objects[Path.GetFileNameWithoutExtension(file)] = Asset(file);

        var managers = Field<NameDataboxManagerDictionary>(center, "databoxManagerDict");
        foreach (var sub in Directory.GetDirectories(dir).OrderBy(d => d, System.StringComparer.Ordinal))
        {
            var manager = ScriptableObject.CreateInstance<DataboxObjectManager>();
            manager.name = Path.GetFileName(sub);
            foreach (var file in Files(sub))
                manager.dataObjects.Add(new DataboxObjectManager.DataboxObjectEntry { id = Path.GetFileNameWithoutExtension(file), dataObject = Asset(file) });
            managers[manager.name] = manager;
        }
    }

    static string[] Files(string dir) => Directory.GetFiles(dir, "*.json").OrderBy(f => f, System.StringComparer.Ordinal).ToArray();

    static DataboxObject Asset(string file)
    {
        var asset = ScriptableObject.CreateInstance<DataboxObject>();
        asset.name = Path.GetFileNameWithoutExtension(file);
        asset.fileName = Path.GetRelativePath(Application.dataPath, file).Replace('\\', '/');
        asset.selectedApplicationPath = 1;
        return asset;
    }

    static T Field<T>(DataCenterDatabox center, string name) where T : class, new()
    {
        var field = typeof(DataCenterDatabox).GetField(name, Fields);
        if (!(field.GetValue(center) is T value))
            field.SetValue(center, value = new T());
        return value;
    }
}
