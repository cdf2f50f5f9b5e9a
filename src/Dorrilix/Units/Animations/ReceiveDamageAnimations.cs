/*
 * An enum with two values, squeeze and shove, and no further code.
 */
namespace Dorrilix.Units.Animations
{
    public enum ReceiveDamageAnimations
    {
        squeeze,
        shove
    }
}
