namespace ShipEditor
{
    /// <summary>
    /// One step of the editor's undo and redo history. The state names what running the step
    /// does: ONDELETEPART removes the part anchored at (x, y), ONPLACEPART puts partData back there
    /// and ONEDITGRID sets the cell to gridType. Running a step turns it into its opposite.
    /// </summary>
    public class ActionData
    {
        public enum ACTIONSTATE
        {
            ONPLACEPART,
            ONDELETEPART,
            ONEDITGRID
        }

        public ACTIONSTATE actionState;
        public int x;
        public int y;
        public OrientationTypes orientation;
        public BasePartData partData;
        public int uuid = -1;
        public GridTypes gridType;
    }
}
