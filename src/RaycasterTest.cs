/*
 * An empty MonoBehaviour that ExecuteInEditMode also lets run outside play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RaycasterTest : MonoBehaviour
{
}
