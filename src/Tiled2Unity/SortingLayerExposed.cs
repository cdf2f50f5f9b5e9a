using UnityEngine;

namespace Tiled2Unity
{
    // See: http://answers.unity3d.com/questions/502329/storing-references-to-sortinglayers-in-scripts-tha.html
    public class SortingLayerExposed : MonoBehaviour
    {
        // Intentionally left nothing. See "SortingLayerDrawer.cs" for use of this to expose SortingLayers in the Properties dialog
    }
}
