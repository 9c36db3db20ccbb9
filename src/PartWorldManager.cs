/*
 * Unity component whose Start and Update hooks are empty, so it does nothing.
 */
#nullable enable
using UnityEngine;

public class PartWorldManager : MonoBehaviour
{
    private void Start()
    {
        
	}

    private void Update()
    {
        
	}
}
