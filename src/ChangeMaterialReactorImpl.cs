/*
 * Assigns materials to objects pairwise on fire: the object at position i gets the material at
 * position i.
 */
using UnityEngine;

public abstract class ChangeMaterialReactorImpl : FireReactorBase {

	public GameObject[] objects;
	public Material[] materials;

	public override void Fire() {

		int index = 0;
		foreach (GameObject obj in objects) {
			obj.transform.renderer.material = materials [index];
			index++;
		}
	}
}
