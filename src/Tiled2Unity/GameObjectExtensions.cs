/*
 * Returns the GameObject's existing component of type T. When GetComponent finds none, it adds a
 * new one and returns that, so calling this repeatedly never adds a second copy.
 */
using System.Linq;
using System.Xml.XPath;
using UnityEngine;
using UnityEngine.Profiling;
using Debug = UnityEngine.Debug;

namespace Tiled2Unity
{
    public static class GameObjectExtensions
    {
        // See: http://answers.unity3d.com/questions/530178/how-to-get-a-component-from-an-object-and-add-it-t.html
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T t = gameObject.GetComponent<T>();
            if (t != null)
            {
                return t;
            }
            else
            {
                return gameObject.AddComponent<T>();
            }
        }

    }
    
}
