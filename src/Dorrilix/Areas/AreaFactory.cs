/*
 * Builds grid area objects in two ways: from a shape and size around a point or a caster's
 * position, or from an area type and an explicit tile list. Each path creates an empty GameObject,
 * adds one area component, fills in the caster where the component accepts one, then initialises
 * building values, builds or sets the tile set, and instantiates the tiles, in that order. The
 * static constructor picks a cursor mode once and loads three tile prefabs from that mode's
 * Resources folder, so every area made afterwards shares that mode.
 */
using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;
using System.Collections.Generic;
using UnityEngine;

namespace Dorrilix.Areas
{
    public static class AreaFactory
    {
        // Cache tile prefabs on initialisation.
        private static GameObject movementTilePrefab;
        private static GameObject debugTilePrefab;
        private static GameObject skillAreaTilePrefab;
        /// <summary>
        /// Folder name under Prefabs/UI, fixed once per run by the static constructor.
        /// </summary>
        private static string mode;

        /// <summary>
        /// Runs once, before the factory is first used, so a later change of cursor mode does not
        /// reload these prefabs.
        /// </summary>
        static AreaFactory() {
            try
            {
                // Throws NullReferenceException if the HudManager instance or its cursor
                // controller is not yet available, which sends control to the fallback below.
                mode = Singleton<HudManager>.Instance.CursorController.Mode.ToString();
            }
            catch (System.NullReferenceException)
            {
                Debug.Log("Unable to get mode data from CusorManager, defaulting to orthogonal");
                mode = "Orthogonal";
            }
            // With the fallback mode this loads "Prefabs/UI/Orthogonal/MovementTile";
            // Resources.Load returns null when nothing exists at that path.
            movementTilePrefab = Resources.Load<GameObject>($"Prefabs/UI/{mode}/MovementTile");
            debugTilePrefab = Resources.Load<GameObject>($"Prefabs/UI/{mode}/DebugTile");
            skillAreaTilePrefab = Resources.Load<GameObject>($"Prefabs/UI/{mode}/SkillAreaTile");
        }
		
		// Unit Relative Area Creation
		public static GameObject Create(
			AreaShape shape,
			BasicUnit caster,
			int size = 1,
			Orientation orientation = Orientation.none,
            bool isMover = false,
            bool isReach = false)
		{
			// The area is centred on the caster's current position, read once at creation time.
			Point origin = caster.position;
			GameObject area = CreateShape(shape, origin, size, orientation, isMover, isReach);

			IAreaOfEffect AOEScript = area.GetComponent<IAreaOfEffect>();
			
			// Casting to appropriate type of area to save current unit in that area for future use
			if (AOEScript is IActiveArea) {
				(AOEScript as IActiveArea).Caster = caster;
                return area;
			}
			else if (AOEScript is IReachArea) {
				(AOEScript as IReachArea).Caster = caster;
				return area;
			}
			else if (AOEScript is IDynamicArea) {
				(AOEScript as IDynamicArea).Caster = caster;
			}
			return area;
		}
		
		// Relative to Origin
		public static GameObject Create(
			AreaShape shape,
			Point origin,
			int size = 1,
			Orientation orientation = Orientation.none) {
			return CreateShape(shape, origin, size, orientation, false, false);
		}
		
		/// <summary>
		/// isMover takes priority over isReach, so passing both gives a ChargeArea.
		/// </summary>
		private static GameObject CreateShape(
			AreaShape shape,
			Point origin,
			int size = 1,
			Orientation orientation = Orientation.none,
            bool isMover = false,
            bool isReach = false)
		{
			GameObject area = new GameObject();
            if (isMover)
            {
                area.AddComponent<ChargeArea>();
            } else if (isReach)
            {
                area.AddComponent<ReachArea>();
            }
			else
            {
                area.AddComponent<SkillArea>();
            }
   
                // The component added above is fetched as AreaOfEffect and then used only through
                // the IAreaOfEffect interface.
                IAreaOfEffect AOEScript = area.GetComponent<AreaOfEffect>();
			// Must run before any Build call, which fills the tile set that InstantiateTiles then
			// turns into objects.
			AOEScript.InitialiseBuildingValues();
			// Set to passiveSkill for every shape and flag combination, including charge and reach
			// areas.
			AOEScript.AreaType = AreaType.passiveSkill;
			AOEScript.Origin = origin;
			
			switch (shape) {
			case AreaShape.square:
				AOEScript.BuildSquareArea(origin, size);
				AOEScript.InstantiateTiles();
				break;
			case AreaShape.line:
				AOEScript.BuildLineArea(origin, size, orientation);
				AOEScript.InstantiateTiles();
				break;
			case AreaShape.cone:
				AOEScript.BuildConeArea(origin, size, orientation);
				AOEScript.InstantiateTiles();
				break;
			case AreaShape.star:
				AOEScript.BuildStarArea(origin, size);
				AOEScript.InstantiateTiles();
				break;
            // A single-tile area reuses the star builder with size 1.
            case AreaShape.single:
                AOEScript.BuildStarArea(origin, 1);
                AOEScript.InstantiateTiles();
                break;
            }
            return area;
		}
		
		// Custom Type
		public static GameObject Create(
			AreaType type,
			BasicUnit caster,
			List<Point> tiles) {
			Point origin = caster.position;
			GameObject area = CreateType(type, origin, tiles, caster);
			
			return area;
		}

		public static GameObject Create(
			AreaType type,
			Point origin,
			List<Point> tiles) {
			GameObject area = CreateType(type, origin, tiles);
			
			return area;
		}

		/// <summary>
		/// caster stays null for the origin-only overload, so the area's Caster is null there.
		/// </summary>
		private static GameObject CreateType(
			AreaType type,
			Point origin,
			List<Point> tiles,
			BasicUnit caster = null) {
			GameObject area = CreateTypeAreaObject(type);
			IAreaOfEffect AOEScript = area.GetComponent<AreaOfEffect>();
			AOEScript.AreaType = type;

			// Casting to appropriate type of area to save current unit in that area for future use.
			if (AOEScript is IActiveArea) {
				(AOEScript as IActiveArea).Caster = caster;
			}
			else if (AOEScript is IReachArea) {
				(AOEScript as IReachArea).Caster = caster;
			}
			else if (AOEScript is IDynamicArea) {
				(AOEScript as IDynamicArea).Caster = caster;
			}
			
			// Same order as the shape path: initialise, fill tiles from the given list, then
			// instantiate.
			AOEScript.InitialiseBuildingValues();
			AOEScript.InitialiseCustomArea(origin, tiles);
			AOEScript.InstantiateTiles();

            return area;
		}
		
		/// <summary>
		/// An unrecognised type is only logged, and the returned object then carries no area
		/// component.
		/// </summary>
		private static GameObject CreateTypeAreaObject(AreaType type) {
			GameObject area = new GameObject();
			switch (type) {
			case AreaType.passiveSkill:
				area.AddComponent<PassiveSkillArea>();
				break;
			case AreaType.movement:
				area.AddComponent<UnitMovementArea>();
				break;
			case AreaType.warstream:
				area.AddComponent<WarstreamArea>();
				break;
			case AreaType.dynamicSkill:
				area.AddComponent<SkillArea>();
				break;
			default:
				Debug.Log(string.Format("Couldn't recognise area type: {0}", type.ToString()));
				break;
			}
			return area;
		}
    }
}
