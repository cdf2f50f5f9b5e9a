/*
 * Shows a fixed set of reachable tiles and keeps a skill area locked onto them. The reach tiles
 * are drawn once at start. Whenever the cursor moves, the area is rebuilt around it and snapped
 * back to the nearest reachable tile if the cursor strayed outside. Its targets are then
 * re-detected and outlined.
 */
namespace Dorrilix.Areas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class ReachArea : SkillArea, IReachArea
    {
        GameObject reachTilePrefab;

        public List<Point> Reach { get; set; }

        public override void InitialiseBuildingValues()
        {
            base.InitialiseBuildingValues();
            // The prefab path depends on mode, so it is loaded after the base initialisation.
            this.reachTilePrefab = Resources.Load<GameObject>($"Prefabs/UI/{mode}/ReachTile");
        }

        protected override void Start()
        {
            base.Start();
            // The cursor is placed on the origin before the reach tiles are drawn.
            Cursor.ChangePosition(this.Origin);
            InstantiateReachTiles();
        }

        protected override void Update()
        {
            // Null entries are dropped before the outline loop below touches each target.
            if (Targets?.Any(t => t == null) == true)
            {
                Targets.RemoveAll(t => t == null);
            }

            // Nothing is rebuilt while the cursor stays still.
            if (Cursor.Position == Cursor.PreviousPosition)
            {
                return;
            }

            foreach(var t in this.Targets)
            {
                ResetOutline(t);
            }

            FollowCursor();
            if (!this.Reach.Any(t => t.Equals(Cursor.Position)))
            {
                // Snaps to the reach tile with the smallest Euclidean distance to the cursor;
                // Reach must not be empty here, because First throws on an empty sequence.
                var closestReachable = this.Reach.OrderBy(t => ((Vector2)t - Cursor.Position).magnitude).First();
                Cursor.ChangePosition(closestReachable);
                this.transform.position = (Vector2)closestReachable;
            }

            // The old tiles are deleted before the new area is built, so only the current area is
            // shown.
            DeleteAllTileGameObjects();
            BuildStarArea(Cursor.Position, 3);
            InstantiateTiles();
            Targets = DetectTargets(GetAllUnits());
            UpdateOutline();
        }

        void InstantiateReachTiles()
        {
            GameObject reachTiles = new GameObject();
            reachTiles.name = "ReachTiles";
            reachTiles.tag = "ReachAreaTileGroup";

            Reach.ForEach(t => {
                Vector2 p = t;
                NewReachTile(p.x, p.y).transform.SetParent(reachTiles.transform);
            });
        }

        GameObject NewReachTile(float posX, float posY)
        {
            GameObject reachTile = GameObject.Instantiate(reachTilePrefab);
            reachTile.transform.position = new Vector2(posX, posY);
            if (Projection.HasOffset())
            {
                float[] offsets = Projection.GetOffset();
                posX = posX - offsets[0];
                posY = posY - offsets[1];
            }
            // The transform keeps the raw coordinates while the name uses the offset-corrected
            // ones.
            reachTile.name = $"_reachTile_[{posX},{posY}]";
            reachTile.tag = "SkillAreaTile";
            reachTile.layer = LayerMask.NameToLayer("SkillArea");
            return reachTile;
        }
    }
}
