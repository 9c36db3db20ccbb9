namespace Narrative
{
    /// <summary>
    /// Sets the scripts that will be executed right after a new line of dialogue begins, according depending on the option chosen.
    /// </summary>
    public enum DialogueScriptTypes
    {
        //Neutral
        None,

        //Portrait Effects
        PortraitControl, PortraitShake, PortraitJump, PortraitAnimation,
        /// <summary>
        /// Portrait effect scripts.
        /// </summary>
        PortraitStyle,

        //Inventory Related
        ItemAdd, ItemRemove, CurrencyAdd, CurrencyRemove,
        /// <summary>
        /// Add and remove pairs for inventory changes.
        /// </summary>
        OfficerAdd, OfficerRemove, ShipAdd, ShipRemove,

        ImageDisplay,

        ShowLocation,

        /// <summary>
        /// Add new entries at the end.
        /// </summary>
        DialogStyle
    }

    /// <summary>
    /// Kind of animation that will be played by the Portrait as they appear in scene 
    /// </summary>
    public enum DialogueTypes
    {
        /// <summary>
        /// Presentation styles for a dialogue.
        /// </summary>
        Cutscene, Dramatic, Immersive
    }
}
