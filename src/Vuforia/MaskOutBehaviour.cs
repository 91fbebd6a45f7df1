using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements IEditorMaskOutBehaviour.
    /// This component renders a mask-out shader and can be attached to any opaque surface
    /// to give the impression that the user can see the real-world when coming close to that surface
    /// </summary>
    public class MaskOutBehaviour : MaskOutAbstractBehaviour
    {
        #region UNTIY_MONOBEHAVIOUR_METHODS

        // Use this for initialization
        void Start()
        {
            // This applies only while Vuforia is running. Otherwise the object keeps its own
            // materials.
            if (QCARRuntimeUtilities.IsQCAREnabled())
            {
                // We need to replace material since shader of mask out material is 
                // is different from the one the object originally had

                Renderer meshRenderer = GetComponent<Renderer>();

                // Every material slot gets the mask material, so each submesh is masked.
                int numMaterials = meshRenderer.materials.Length;

                if (numMaterials == 1)
                {
                    meshRenderer.sharedMaterial = maskMaterial;
                }
                else
                {
                    // Unity's sharedMaterials getter returns a copy. A new array must be built and
                    // assigned whole to take effect.
                    Material[] newMaterials = new Material[numMaterials];

                    for (int matCtr = 0; matCtr < numMaterials; matCtr++)
                    {
                        newMaterials[matCtr] = maskMaterial;
                    }

                    meshRenderer.sharedMaterials = newMaterials;
                }
            }
        }


        #endregion // UNTIY_MONOBEHAVIOUR_METHODS
    }
}
