/// <summary>
/// Contract for item-ID highlighting with subscribe, enable, disable and a public OnDestroy.
/// </summary>
public interface IItemHighlight
{
    string HighlightItemID
    {
        get;
    }

    void SubToItemHighlightDict();
    void OnDestroy();

    void EnableHighlight();
    void DisableHighlight();

}
