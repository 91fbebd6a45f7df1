/*
 * Does the same shader swap and texture application as a sub-process. Initialize swaps the shaders
 * once and sets Ready, then each texture handed to Process lands on every material that exposes
 * textureProperty.
 */
using UnityEngine;

public class ColorModelProcessor : EvmevanSubProcess
{
	public Shader evmevanShader;
	public string textureProperty = "_MainTex";

	public override void Initialize(EvmevanProcessor processor)
	{
		base.Initialize(processor);
		SetShaders();
		Ready = true;
	}

	public override void Process (Texture2D texture)
	{
		ApplyTexture(texture);
	}

	private void ApplyTexture(Texture2D e_texture)
	{
		if(renderer != null)
		{
			for(int i = 0; i < renderer.materials.Length; ++i)
			{
				// Materials that lack the property are skipped with a warning instead of receiving
				// the texture.
				if(renderer.materials[i].HasProperty(textureProperty))
					renderer.materials[i].SetTexture(textureProperty, e_texture);
				else
					Debug.LogWarning("Property not found on: " + renderer.gameObject.name);
			}
		}
	}
	
	// sets coloring shader, based on resources
	private void SetShaders()
	{
		evmevanShader = Shader.Find("Evmevan_Extract");
		
		if( evmevanShader == null || renderer == null || renderer.materials == null )
			return;

		for(int i = 0; i < renderer.materials.Length; ++i)
		{
			Material mat = renderer.materials[i];
			if(mat!=null && mat.shader!=null && mat.shader.name!=null)
			{
				// Shaders already named with "Evmevan" are kept as they are.
				if(!mat.shader.name.Contains("Evmevan"))
				{

					mat.shader = evmevanShader;

					Texture2D normal = Resources.Load("Evmevan/flat_normal") as Texture2D;
					// A failed flat_normal load stops the loop, leaving this material on the new
					// shader without its normal and the later ones unchanged.
					if(normal==null)
						return;
					
					mat.SetTexture( "_Normal", normal );
					mat.SetFloat("_Brightness", -0.15f);
					mat.SetInt("_Color_Mult", 3);
				}
			}
		}
	}
}
