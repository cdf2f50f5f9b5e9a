/*
 * Empty subclass of TmxObject that adds no fields or behaviour of its own.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public class CircleObject : TmxObject
    {
    }
}
