/*
 * Drives one spawned divergent-wave particle object. After Activate, it passes the object's world
 * height to the shader each frame. Once StartFadeOut switches the state to FadeOut, it lowers the
 * alpha of the renderer materials, drifts the object along its forward axis and finally destroys
 * it. airshipVfx must be assigned before Activate, because Activate and every fading frame read
 * its moving direction.
 */
using System;
using UnityEngine;

public class DivergentWaveController : MonoBehaviour
{
	[Header("====Config=====")]
	[SerializeField] private float speedMoveOffsetWhenFadeOut = 3.5f;
	[SerializeField] private float fadeInTime = 1f;
	[SerializeField] private float fadeOutTime = 0.05f;
	[SerializeField] private float acceleration = 0.01f;
	[SerializeField] private float maxAlphaSpeedChange = 0.2f;

	[Header("=====In case Airship's Move Direction Changed====")]
	[SerializeField] private float fadeOutTimeSuddenly = 0.3f;

	private ParticleSystem trail;
	private bool activate = false;
	private ParticleSystemRenderer rend;
	private float alphaSpeedChange;
	/// <summary>
	/// This is the direction copied at Activate. It multiplies the drift, so its sign picks forward
	/// or backward along transform.forward. A mismatch with the airship's live direction switches
	/// to the fixed sudden fade rate.
	/// </summary>
	private int divergentWaveMovingDirection;
	private bool isShipSuddenlyChangeDirection = false;
	[HideInInspector] public AirshipVFX airshipVfx;

	[Header("Debug")]
	[SerializeField]
	private TrailFadingState currentFadingState;
	[SerializeField]
	private float alpha;

	private int mat_positionPropertyHash;
	MaterialPropertyBlock propertyBlock;
	public enum TrailFadingState
	{
		FadeOut,
		None
	}

	private void Start()
	{
		trail = GetComponent<ParticleSystem>();
		rend = GetComponent<ParticleSystemRenderer>();
        rend.enabled = true;

        propertyBlock = new MaterialPropertyBlock();
        // get the Shader property hash name for better performance

        mat_positionPropertyHash = Shader.PropertyToID("_ObjectPosition");
    }

	#region Logic Fade Out
	public void Activate()
	{
		alpha = 1;
		activate = true;

		divergentWaveMovingDirection = airshipVfx.airshipMovingDirection;

		currentFadingState = TrailFadingState.None;
	}

	void Update()
	{
		if (!activate) return;

        // modify the world position for shader
        propertyBlock.SetFloat(mat_positionPropertyHash, transform.position.y);

        rend.SetPropertyBlock(propertyBlock);

        switch (currentFadingState)
		{
			case TrailFadingState.FadeOut:
				UpdateFadingOut();
				break;
		}
	}

	public void UpdateFadingOut() 
	{
		if (trail == null) return;

		// Destroy takes effect at the end of the frame, so the rest of this method still runs once
		// more with alpha at 0.
		if (alpha <= 0)
		{
			alphaSpeedChange = 0;
			alpha = 0;

			DestroyTrail();
		}

		// Regarding the rare cases where airship changed the direction while fading out, we have to consider it...
		if(airshipVfx.airshipMovingDirection != divergentWaveMovingDirection)
		{
			isShipSuddenlyChangeDirection = true;
		}		

		// In the normal fade, the rate grows by acceleration each frame up to maxAlphaSpeedChange.
		// With the defaults 0.01 and 0.2, it reaches the cap after 20 frames.
		if (!isShipSuddenlyChangeDirection)
		{
			alphaSpeedChange += acceleration;

			if (alphaSpeedChange > maxAlphaSpeedChange)
			{
				alphaSpeedChange = maxAlphaSpeedChange;
			}
		}
		else
		{
			alphaSpeedChange = fadeOutTimeSuddenly;
		}

		// alpha is lowered once per material inside this loop. The per-frame drop is therefore
		// deltaTime × rate × material count, and each material receives a slightly lower alpha
		// than the one before it.
		for (int i = 0; i < rend.materials.Length; i++)
		{	
			alpha -= Time.deltaTime * alphaSpeedChange;
			rend.materials[i].color = new Color(1, 1, 1, alpha);
		}

		// The drift speed is scaled by alpha, so the wave slows to a stop as it fades out.
		transform.position += transform.forward * divergentWaveMovingDirection * speedMoveOffsetWhenFadeOut * Time.deltaTime * alpha;
	}

	public void StartFadeOut()
    {
		if (trail != null)
		{
			var n = trail.noise;
			n.enabled = false;                                  // Disable noise module to avoid messing trail alpha up!
		}

		currentFadingState = TrailFadingState.FadeOut;
	}

	public void DestroyTrail()
	{
		UnityEngine.Object.Destroy(this.gameObject);
	}
    #endregion
}
