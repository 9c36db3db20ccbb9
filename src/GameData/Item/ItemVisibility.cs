/*
 * Item visibility: Show is 0 and the default, Hidden is 1.
 */
namespace GameData.Item
{
    public enum ItemVisibility { Show, Hidden }
}
