/*
 * Turns each processed texture into particles on the image target wherever its pixels match the
 * hue of magicColor. Initialize finds the ImageTargetBehaviour on this object, listens for crayon
 * actions and polls for the CrayonButton with the same crayonID. Process runs PlaceParticles,
 * which replaces the old particle holder, rebuilds the hue grid through FindColor and spawns
 * particles on a sampled subset of matching cells. The holder is visible only while that crayon's
 * button is Active, both when it is created and on each crayon action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;

public class ColorRecoProcess : EvmevanSubProcess
{
	public Color32 magicColor;
	public float hueTol;
	
	public bool[,] colorCoordinates;
	public int colorCount;
	
	public ImageTargetBehaviour imageTarget;

	public GameObject particleEffect;
	public CrayonButton currentCrayon;
	public GameObject particleHolder;

	public float satMin = 40f;
	public float briMin = 70f;
	public int mipLevel = 1;
	public int divisionNum = 20;
	
	public override void Initialize(EvmevanProcessor processor)
	{
		base.Initialize(processor);
		imageTarget = gameObject.GetComponent<ImageTargetBehaviour>();
		EvmevanManager.OnCrayonAction += CrayonUpdated;

		StartCoroutine( FindCrayon() );

		// Ready is set at once, before FindCrayon has found a button; the holder code waits for
		// currentCrayon on its own.
		Ready = true;
	}

	private IEnumerator FindCrayon()
	{
		// Checks every crayon button at each frame end until one matches, then marks that button
		// connectedToParticleEffect and stops.
		while( currentCrayon == null )
		{
			for( int i = 0; i < EvmevanManager.Instance.CrayonButtons.Count; i++ )
			{
				if( EvmevanManager.Instance.CrayonButtons[i].crayonID == this.crayonID )
				{
					currentCrayon = EvmevanManager.Instance.CrayonButtons[i];
					currentCrayon.connectedToParticleEffect = true;
					yield break;
				}
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	public override void Deinitialize ()
	{
		EvmevanManager.OnCrayonAction -= CrayonUpdated;
		StartCoroutine( DestroyParticles() );
		base.Deinitialize();
	}

	public override void Process (Texture2D texture)
	{
		StartCoroutine(PlaceParticles(texture));
	}

	private IEnumerator CreateParticleHolder()
	{		
		// Offsetting by minus half the target size along the target's own axes puts the holder's
		// origin at a corner. For example, a 200x100 target gives (-100, 0, -50) from its centre,
		// so local positions from zero up to the full size cover the target.
		Vector2 target_size = imageTarget.GetSize();
		particleHolder = new GameObject( "Particle Holder_" + crayonID );
		particleHolder.transform.parent = imageTarget.transform;
		particleHolder.transform.position = imageTarget.transform.position + imageTarget.transform.rotation * new Vector3( -target_size.x / 2f, 0, -target_size.y / 2f );
		particleHolder.transform.rotation = imageTarget.transform.rotation;
		
		// Waiting for currentCrayon lets the holder's visibility follow the button even when
		// processing starts before FindCrayon succeeds.
		yield return new WaitForEndOfFrame();

		while(currentCrayon == null)
		{
			yield return new WaitForEndOfFrame();
		}

		if(currentCrayon.state == ButtonState.Active)
			particleHolder.SetActive(true);
		else
			particleHolder.SetActive(false);
	}

	private void CrayonUpdated( CrayonButton crayon )
	{
		if( crayon.crayonID == crayonID )
		{
			if( crayon.state == ButtonState.Active )
			{
				if( particleHolder != null )
					particleHolder.SetActive(true);
			}
			else
			{
				if( particleHolder != null )
					particleHolder.SetActive(false);
			}
		}
	}

	private IEnumerator DestroyParticles()
	{
		if(particleHolder!=null)
		{
			Destroy( particleHolder );
			
			// Unity defers Destroy to the end of the frame, and a destroyed object then compares
			// equal to null, so this waits until the old holder is really gone.
			while( particleHolder != null )
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	private IEnumerator PlaceParticles(Texture2D t)
	{
		// The old holder is gone and the new one placed before the grid is rebuilt and any
		// particles spawn.
		yield return StartCoroutine( DestroyParticles() );
		yield return StartCoroutine( CreateParticleHolder() );

		FindColor(t);
		Debug.Log(" Color Count is " + colorCount);
		
		// Only every divisionNum-th cell on each axis is sampled: a 128-wide grid with divisionNum
		// 20 checks x = 0, 20, ..., 120, which is seven columns.
		int step = 1;
		
		if(divisionNum > 1)
			step = divisionNum;
		
		if( colorCoordinates != null )
		{
			for( int x = 0; x < colorCoordinates.GetLength(0); x += step )
			{
				for( int y = 0; y < colorCoordinates.GetLength(1); y += step )
				{
					if( colorCoordinates[x,y] )
					{
						if(particleHolder == null)
						{
							Debug.Log("Particle holder is null");
							// If the holder is gone partway through, as after Deinitialize
							// destroys it, placement stops.
							yield break;
						}

						GameObject particle = Instantiate(particleEffect) as GameObject;

						int x_width = colorCoordinates.GetLength(0);
						Vector2 target_pos = getTargetPositionFromCoordinate(x, y, x_width, colorCoordinates.GetLength(1));
						
						particle.transform.parent = particleHolder.transform;
						particle.transform.localPosition = new Vector3(target_pos.x, 0, target_pos.y);

						yield return new WaitForEndOfFrame();
					}
				}
			}
		}
	}

	private Vector2 getTargetPositionFromCoordinate(int x, int y, int stride, int rows)
	{
		Vector2 dimensions = imageTarget.GetSize();
		// Maps a cell index to a local distance across the target: x = 64 of stride 128 on a
		// 200-wide target gives 100.
		float x_pos = (x * dimensions.x) / stride;
        float y_pos = (y * dimensions.y) / rows;
		return new Vector2(x_pos, y_pos);
	}

	private void FindColor(Texture2D texture)
	{
		colorCount = 0;
		
		Color32[] pixels = texture.GetPixels32(mipLevel);	
		int stride = Mathf.Max(1, processorManager.Extractor.textureWidth >> mipLevel);
		int rows = Mathf.Max(1, processorManager.Extractor.textureHeight >> mipLevel);

		float magicHue = HSBColor.FromColor(magicColor).h * 360;

		colorCoordinates = new bool[stride,rows];
		for( int i = 0; i < pixels.Length; i++ )
		{
			float pixelHue = HSBColor.FromColor(pixels[i]).h * 360;
			float saturation = HSBColor.FromColor(pixels[i]).s * 100;
			float brightness = HSBColor.FromColor(pixels[i]).b * 100;

			int y = i / stride;
			int x = i - ( stride * y );

			// Low brightness or saturation rejects a pixel before its hue is compared. The
			// 180-shifted comparison catches hues across the 0/360 seam, and hue matches below
			// satMin or briMin keep the default of false.
			if( brightness < 15 || saturation < 22 )
			{
				colorCoordinates[x,y] = false;
			}
			else
			if( Mathf.Abs( pixelHue - magicHue ) < hueTol  || Mathf.Abs(Mathf.Repeat( pixelHue + 180, 360 ) - Mathf.Repeat( magicHue + 180, 360 )) < hueTol )
			{
				if( saturation > satMin && brightness > briMin )
				{
					colorCoordinates[x,y] = true;
					++colorCount;
				}
			}
			else
			{
				colorCoordinates[x,y] = false;
			}
		}
	}
}
