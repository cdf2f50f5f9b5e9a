using UnityEngine;

namespace Tiled2Unity
{
    // This script can be used to set the material Opacity on renders that use Material Property Blocks
    //
    // Usage: Add this script it to the same GameObject that has the MeshRenderer Component and set the Opacity
    //
    // Note: The MeshRenderer material shader *must* define a material property called _Color

    [ExecuteInEditMode]
    public class GPUInstancing : MonoBehaviour
    {
        /// <summary>
        /// The range limits only the Inspector slider; code can assign any value.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float Opacity = 1.0f;

        void Awake()
        {
            SetPropertyBlock();
        }

        /// <summary>
        /// OnValidate runs in the editor when a value changes. With ExecuteInEditMode, the new
        /// opacity shows outside play mode.
        /// </summary>
        void OnValidate()
        {
            SetPropertyBlock();
        }

        void SetPropertyBlock()
        {
            var renderer = gameObject.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                // The property block overrides _Color per renderer without copying the material,
                // so renderers keep sharing one material.
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                block.SetColor("_Color", new Color(1f, 1f, 1f, Opacity));
                renderer.SetPropertyBlock(block);
            }
        }
    }
}
