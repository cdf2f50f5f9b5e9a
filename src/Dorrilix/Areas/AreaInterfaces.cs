using System.Collections.Generic;
using UnityEngine;
using Dorrilix.IngameElements.Units;

namespace Dorrilix.Areas
{
    /// <summary>
    /// An area that belongs to the unit that opened it.
    /// </summary>
    public interface IActiveArea
    {
        BasicUnit Caster { get; set; }
    }

    public interface IPassiveArea
    {
    }

    /// <summary>
    /// A skill area being aimed: it can follow the cursor and reports the units it would hit.
    /// </summary>
    public interface IDynamicArea
    {
        BasicUnit Caster { get; set; }
        List<BasicUnit> Targets { get; }
        List<Point> Tiles { get; }
        Orientation Orientation { get; }
        bool LockedToCursor { get; set; }
        Transform transform { get; }

        void SetTargetType(TargetType type);
    }

    /// <summary>
    /// An area aimed only within the Reach tiles.
    /// </summary>
    public interface IReachArea : IDynamicArea
    {
        List<Point> Reach { get; set; }

        List<Point> GetStarArea(Point origin, int size = 1);
    }

    /// <summary>
    /// An area whose skill moves the caster.
    /// </summary>
    public interface IMoverArea : IDynamicArea
    {
    }

    public interface IChargeArea : IMoverArea
    {
        int Distance { get; }
        Orientation MovingTowards { get; }
        bool TargetCanBeMoved { get; }
        bool TargetCanBeReached { get; }
        BasicUnit ChargeTarget { get; }
    }
}
