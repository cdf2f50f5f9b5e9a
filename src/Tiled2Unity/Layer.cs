using UnityEngine;

namespace Tiled2Unity
{
    /// <summary>
    /// Base type for imported layer components; it holds only Offset.
    /// </summary>
    public abstract class Layer : MonoBehaviour
    {
        // This offset is used during the import process
        public Vector2 Offset;
    }
}
