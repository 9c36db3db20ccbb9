/*
 * Gives each enabled boid renderer a random _BoidBias between -10 and 10 through a
 * MaterialPropertyBlock, so instances differ per object while sharing one material.
 */
using UnityEngine;

public class BoidAnimation : MonoBehaviour
{
    public Renderer boidRenderer;
    MaterialPropertyBlock matBlock;

    float randomBias;

    private void Awake()
    {
        matBlock = new MaterialPropertyBlock();
    }
    private void OnEnable()
    {
        randomBias = Random.Range(-10.0f, 10.0f);

        // Reading the block first keeps any other properties already set on the renderer.
        boidRenderer.GetPropertyBlock(matBlock);
        matBlock.SetFloat("_BoidBias", randomBias);
        boidRenderer.SetPropertyBlock(matBlock);
    }
}
