using UnityEngine;

//Used for turning table's plane
public partial class TurnTable : MonoBehaviour {
    /// <summary>
    /// Magnitude is turns per second around the normalized axis, so (0,2,0) gives two turns per
    /// second about Y.
    /// </summary>
    public Vector3 turnRate = new Vector3(0,1,0); //try to set only one, like (0,1,0);
    float magnitude;
    Vector3 turnAxis;

    void Update() {
        magnitude  = Vector3.Magnitude(turnRate);
        turnAxis  = Vector3.Normalize(turnRate);
        // Multiplying on the left rotates about the parent-space axis rather than the object's own
        // axis.
        transform.localRotation = Quaternion.AngleAxis(360f*Time.deltaTime*magnitude, turnAxis) * transform.localRotation;
    }
}
