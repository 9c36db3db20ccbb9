using UnityEngine;

/// <summary>
/// Currently does nothing; Start has an empty body.
/// </summary>
public class PointEntitiesInstancer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }    
}
