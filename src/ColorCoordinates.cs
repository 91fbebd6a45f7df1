/*
 * Marks which pixels of each extracted texture match the hue of magicColor. Start hooks
 * OnTextureUpdated to the extractor's OnTargetExtracted event. Each texture then rebuilds
 * colorCoordinates and colorCount, after which OnColorFound passes magicColor to listeners.
 */
using UnityEngine;

public class ColorCoordinates : MonoBehaviour {
	
	public delegate void ColorFound(Color32 color);
	public ColorizationProcessor processor;
	public ColorFound OnColorFound;
	public string crayonID;
	
	public Color32 magicColor;
	public float hueTol;
	
	public bool[,] colorCoordinates;
	public int colorCount;
	
	public float satMin = 40f;
	public float briMin = 70f;
	public int mipLevel = 1;
	
	public int ColorCount
	{
		get { return colorCount;}
	}
	
	void Start()
	{
		processor.Extractor.OnTargetExtracted += OnTextureUpdated;
	}
	
	void SelfDestruct()
	{
		processor.Extractor.OnTargetExtracted -= OnTextureUpdated;
		Destroy(this);
	}
	
	void OnTextureUpdated( Texture2D e_texture)
	{
		FindColor(e_texture);
	}
	
	private void FindColor(Texture2D texture)
	{
		colorCount = 0;
		
		Color32[] pixels = texture.GetPixels32(mipLevel);	
		// The grid size is the texture size shifted down by mipLevel, and at least 1: a width of
		// 256 with mipLevel 1 gives 128.
		int stride = Mathf.Max(1, processor.Extractor.textureWidth >> mipLevel);
		int rows = Mathf.Max(1, processor.Extractor.textureHeight >> mipLevel);

		float magicHue = HSBColor.FromColor(magicColor).h * 360;

		colorCoordinates = new bool[stride,rows];

		for( int i = 0; i < pixels.Length; i++ )
		{
			float pixelHue = HSBColor.FromColor(pixels[i]).h * 360;
			float saturation = HSBColor.FromColor(pixels[i]).s * 100;
			float brightness = HSBColor.FromColor(pixels[i]).b * 100;

			int y = i / stride;
			int x = i - ( stride * y );
			
			// Dark or grey pixels are rejected first. Shifting both hues by 180 lets matches cross
			// the 0/360 seam: 355 against 5 differs by 350 directly but by 10 when shifted.
			if( brightness < 15 || saturation < 22 )
			{
				colorCoordinates[x,y] = false;
			}
			else
			if( Mathf.Abs( pixelHue - magicHue ) < hueTol  || Mathf.Abs(Mathf.Repeat( pixelHue + 180, 360 ) - Mathf.Repeat( magicHue + 180, 360 )) < hueTol )
			{
				// A hue match that fails satMin or briMin keeps the array's default of false.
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


		if( OnColorFound != null )
		{
			OnColorFound(magicColor);
		}
		else
		{
			Debug.LogError( "Null delegate" );
		}
	}
}
