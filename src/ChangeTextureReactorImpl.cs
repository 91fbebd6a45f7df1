/*
 * Sets textures pairwise on fire: the object at position i gets the texture at position i as its
 * material's main texture.
 */
using UnityEngine;

public abstract class ChangeTextureReactorImpl : FireReactorBase {
	public GameObject[] objects;
	public Texture[] textures;
	
	public override void Fire() {
		int index = 0;
		foreach (GameObject obj in objects) {
			obj.transform.renderer.material.mainTexture = textures[index];
			index++;
		}
	}
}
