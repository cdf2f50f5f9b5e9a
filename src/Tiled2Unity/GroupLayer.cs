/*
 * Empty subclass of Layer that adds no fields or behaviour of its own.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public class GroupLayer : Layer
    {
    }
}
