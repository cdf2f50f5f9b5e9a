// Stand-in for the SpriteOutline effect: it keeps the outline colour; enabled comes from
// Behaviour. Nothing is drawn.
using UnityEngine;

public class SpriteOutline : MonoBehaviour
{
    public Color color = Color.white;
}
