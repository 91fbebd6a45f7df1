/*
 * Swaps a renderer's materials to the Evmevan_Extract shader and puts each extracted texture on
 * them. Initialize must run first: it stores the processor, swaps the shaders, then subscribes
 * ApplyTexture to OnTargetExtracted. Decouple, which OnDestroy also calls, unsubscribes.
 */
using UnityEngine;
using Vuforia;

public class ColorModel : MonoBehaviour {
	
	public TargetExtractionProcessor processor;

	public Shader evmevanShader;
	public string textureProperty = "_MainTex";
	
	public void Initialize( TargetExtractionProcessor _processor)
	{
		processor = _processor;
		SetShaders();
		processor.Extractor.OnTargetExtracted += ApplyTexture;
	}
	
	public void Decouple()
	{
		processor.Extractor.OnTargetExtracted -= ApplyTexture;
	}

	private void ApplyTexture(Texture2D e_texture)
	{
		if(renderer!=null)
		{
			// Every material gets the texture under textureProperty, with no check that its shader
			// declares that property.
			for (int i=0;i < renderer.materials.Length;i++)
			{
				renderer.materials[i].SetTexture(textureProperty,e_texture);
			}
		}

		 Debug.Log("AppliedTexture");
	}
	
	// sets coloring shader, based on resources
	private void SetShaders()
	{
		evmevanShader = Shader.Find("Evmevan_Extract");
		
		// A missing shader or renderer leaves every material as it is.
		if( evmevanShader == null || renderer == null || renderer.materials == null ) return;
		for(int i = 0; i < renderer.materials.Length; ++i)
		{
			Material mat = renderer.materials[i];
			if(mat!=null && mat.shader!=null && mat.shader.name!=null)
			{
				Debug.LogWarning("Material:===============\nName: " + string.Format("{0}",mat.shader.name));
				
				// Materials whose shader name already contains "Evmevan" are left untouched.
				if(!mat.shader.name.Contains("Evmevan"))
				{
					Debug.LogWarning("Didnt Find Extract Shader.......... " + mat.shader.name);

					// If flat_normal fails to load, the method returns with this material already
					// swapped and the later materials untouched.
					mat.shader = evmevanShader;

					Texture2D normal = Resources.Load("Evmevan/flat_normal") as Texture2D;
					if(normal==null) return;
					
					mat.SetTexture( "_Normal", normal );
					mat.SetFloat("_Brightness", -0.15f);
					mat.SetInt("_Color_Mult", 3);
				}
			}
		}
	}
	
	void OnDestroy()
	{
		Decouple();
	}
}
