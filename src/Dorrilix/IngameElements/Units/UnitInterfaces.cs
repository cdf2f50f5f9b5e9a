/*
 * Two empty unit interfaces that declare no members.
 */
namespace Dorrilix.IngameElements.Units
{
    public interface IBasicUnit
    {
    }

    public interface IWarstreamerUnit
    {
    }
}
