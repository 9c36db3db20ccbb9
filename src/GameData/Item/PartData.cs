namespace GameData.Item
{
    /// <summary>
    /// Item data of a ship part.
    /// </summary>
    public class PartData : ItemData
    {
        public PartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
        {
        }
    }
}
