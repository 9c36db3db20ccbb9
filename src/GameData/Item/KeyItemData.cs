namespace GameData.Item
{
    /// <summary>
    /// Item data of an item that is not a ship part: key items, goods, materials and the like.
    /// </summary>
    public class KeyItemData : ItemData
    {
        public KeyItemData(string refName, string entry, string tableName) : base(refName, entry, tableName)
        {
        }
    }
}
