/*
 * Subclass of Layer that adds one public Color field and no methods.
 */
using UnityEngine;
using System.Xml.XPath;

namespace Tiled2Unity
{
    public class ObjectLayer : Layer
    {
        public Color Color;
    }
}
