/// <summary>
/// Holds a default ship id and a ship image string for each of three home nations, AK, NVR and TC,
/// loaded from a fixed JSON path and saved through JSONHelper.
/// </summary>
public class HomeNationData
{
    public int defaultShipId_AK;
    public string defaultShipImage_AK;
    public int defaultShipId_NVR;
    public string defaultShipImage_NVR;
    public int defaultShipId_TC;
    public string defaultShipImage_TC;
    public void SaveJSON(string filename, bool streaming = false)
    {
        JSONHelper.SaveJSONObject(filename, this, streaming);
    }
    public static HomeNationData LoadData()
    {
        return JSONHelper.LoadJSONAsObject<HomeNationData>("ContentCreationData/ManagePlayer/HomeNationData.json");
    }
}
