/*
 * An empty interface in the game-flow namespace that declares no members.
 */
namespace Dorrilix.Core.Gameflow
{
    public interface IUnitProvider
    {
    }
}
