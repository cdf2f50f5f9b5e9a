/*
 * Empty subclass of TmxObject that adds no fields or behaviour of its own.
 */
using UnityEngine;
using System.Xml.XPath;

namespace Tiled2Unity
{
    public class PolygonObject : TmxObject
    {
    }
}
