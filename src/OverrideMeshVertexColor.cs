/*
 * In the editor, each inspector change repaints every vertex of the filter's mesh with either the
 * manual color or one random RGBA color shared by all vertices.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class OverrideMeshVertexColor : MonoBehaviour
{
    [SerializeField]
    private bool randomVertexColor;

    [SerializeField]
    private Color manualVertexColor;

    private void OnValidate()
    {
        if (Application.isPlaying)
        {
            return;
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        
        // A mesh without vertex colors yields an empty array, so nothing is written.
        Color[] colors = mesh.colors;
        Color colorCache = manualVertexColor;

        if (randomVertexColor)
        {
            colorCache = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        }

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = colorCache;
        }

        mesh.colors = colors;
    }
}
