using UnityEngine;

namespace Tiled2Unity
{
    // This MonoBehaviour is attached by the Tiled2Unity importer.
    // You should never have to explicitly add this behavior to a scene.
    // However, if you replace a Tmx/Tsx on disk then Unity will recreate the prefab from the new data and you'll lose the OnValidate() callback. 
    // In this case you can manually add this to the prefab that has an invalid texture/material/scale/etc.
    // The OnValidate() will get called and the import will be refreshed anew.
    public class ImportBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The path is only used in the error message below.
        /// </summary>
        public string Tiled2UnityXmlPath = "";
        public string ExporterTiled2UnityVersion = "tiled2unity.version.not.set";

        // On Update we want to warn the user that they've most likely done something wrong
        void Update()
        {
            // Logs every frame while this object remains, so a leftover object cannot go
            // unnoticed.
            string msg = string.Format("ImportBehaviour based on '{0}' left in scene after importing. Check if import was successful and remove this object from scene {1}", Tiled2UnityXmlPath, gameObject.name);
            Debug.LogError(msg);
        }
    }

}
