/*
 * Places particles over an image target from the hue grid held by a ColorRecoProcess.
 * OnColorFound, which matches the ColorFound delegate signature, starts PlaceParticles. That
 * builds a hidden holder at the target's corner and parents one particle to it for each sampled
 * matching cell. EnableParticles, DisableParticles and CrayonUpdated show or hide that holder, and
 * OnDestroy destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;

public class ParticlePlacer : MonoBehaviour {

	private const string PARTICLE_HOLDER_IS_NULL = "Particle_holder is null!";

	public ColorRecoProcess colorCoord;
	public ColorizationProcessor colorProcessor;
	public ImageTargetBehaviour imageTarget;
	public Object particleEffect;
	public string crayonID;
	private GameObject particle_holder;
	
	public int divisionNum = 20;

	public void DisableParticles()
	{
		if(particle_holder != null)
			particle_holder.SetActive(false);
		else
			Debug.LogWarning(PARTICLE_HOLDER_IS_NULL);
	}

	public void EnableParticles()
	{
		if(particle_holder != null)
			particle_holder.SetActive(true);
		else
			Debug.LogWarning(PARTICLE_HOLDER_IS_NULL);
	}

	void Awake () 
	{
	}
	
	void OnColorFound(Color32 inboundColor)
	{
		StartCoroutine( PlaceParticles() );
	}

	private void CreateParticleHolder()
	{		
		Vector2 target_size = imageTarget.GetSize();
		particle_holder = new GameObject( "Particle Holder_" + crayonID );
		particle_holder.transform.parent = imageTarget.transform;
		particle_holder.transform.position = imageTarget.transform.position + imageTarget.transform.rotation * new Vector3( -target_size.x / 2f, 0, -target_size.y / 2f );
		particle_holder.transform.rotation = imageTarget.transform.rotation;
		// The holder starts hidden, so its particles appear only after EnableParticles or a
		// CrayonUpdated call with a matching id and activate set to true.
		particle_holder.SetActive(false);
	}

	void CrayonUpdated(string id, bool activate)
	{
		if( id == crayonID )
		{
			if( activate )
			{
				EnableParticles();
			}
			else
			{
				DisableParticles();
			}
		}
	}

	private IEnumerator PlaceParticles()
	{
		CreateParticleHolder();

		// The grid is read from colorCoord after a frame end; this class never rebuilds it.
		yield return new WaitForEndOfFrame();

		Debug.Log( " Color Count is " + colorCoord.colorCount );
		
		// Calculate the x, y stride, based on the defined resolution
		int step = 1;
		
		// With divisionNum 20 on a 128-cell axis, cells 0, 20, ..., 120 are checked.
		if( divisionNum > 1 )
			step = divisionNum;
		
		if( colorCoord.colorCoordinates != null )
		{
			for( int x = 0; x < colorCoord.colorCoordinates.GetLength(0); x += step )
			{
				for( int y = 0; y < colorCoord.colorCoordinates.GetLength(1); y += step )
				{
					if( colorCoord.colorCoordinates[ x, y ] )
					{
						// particleEffect must be a ParticleSystem asset; anything else makes the
						// as cast return null.
						ParticleSystem particle = Instantiate( particleEffect ) as ParticleSystem;

						int x_width = colorCoord.colorCoordinates.GetLength(0);

						// Calculate position, based on dimensions, and the amount of divisions
						Vector2 target_pos = getTargetPositionFromCoordinate( x, y, x_width, colorCoord.colorCoordinates.GetLength(1) );
						
						particle.transform.parent = particle_holder.transform;
						particle.transform.localPosition = new Vector3( target_pos.x, 0, target_pos.y );
					}
				}
			}
		}
	}

	private Vector2 getTargetPositionFromCoordinate(int x, int y, int stride, int rows)
	{
		Vector2 target_size = imageTarget.GetSize();
		// Each axis is divided by its own grid size. For example, y = 64 of height 256 on a
		// 100-deep target gives 25.
		float x_pos = (x * target_size.x)/ stride;
        float y_pos = (y * target_size.y) / rows;
		return new Vector2(x_pos, y_pos);
	}
	
	
	private void SelfDestruct()
	{
		Destroy(this);
	}
	
	void OnDestroy()
	{
		// Destroying the component also removes the holder and every particle parented under it.
		Destroy(particle_holder);
	}
}
