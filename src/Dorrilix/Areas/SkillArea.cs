/*
 * Shows a skill's area of effect that can follow the cursor and highlights the units standing on
 * it. Awake loads the shared tile prefab, and Start takes the HUD cursor and computes the first
 * target list. On each Update where the cursor moved, it clears the old outlines. It then either
 * shifts the tiles with the cursor or rebuilds a line or cone facing it, and recomputes and
 * outlines the targets in magenta. Caster must be set before Start for target types that compare
 * tags, and OnDestroy clears any remaining outlines.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;
using UnityEngine.Events;

using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;

namespace Dorrilix.Areas {

    public class SkillArea : AreaOfEffect, IDynamicArea {

        /// <summary>
        /// Set by SetTargetType. Until then it holds the enum's default value, which DetectTargets
        /// still branches on.
        /// </summary>
        private TargetType targetType;
        /// <summary>
        /// Static, so every SkillArea shares one prefab reference, and each Awake reloads it.
        /// </summary>
        private static GameObject skillAreaTilePrefab;

        // ----------
        // PROPERTIES
        // ----------

        public BasicUnit Caster { get; set; }
        public List<BasicUnit> Targets { get; set; }
        public ICursor Cursor { get; protected set; }
        public bool LockedToCursor { get; set; } = false;
        public Orientation Orientation { get; private set; }

        // -------
        // METODOS
        // -------

        protected override void Start() {
            ReferenceGameController();

            // Events
            Cursor = HudManager.Instance.CursorController.Cursor;
            
            // Get the targets
            Targets = DetectTargets(GetAllUnits());
        }

        protected override void Awake() {
            InitialiseBuildingValues();

        }

        protected override void Update() {

            // Delete from memory when the destroy call didn't work on time so it doesn't crash the target outliner
            if (Targets?.Any(t => t == null) == true) {
                Targets.RemoveAll(t => t == null);
            }

            // If the cursor didn't move don't update
            if (Cursor.Position == Cursor.PreviousPosition) return;

            // Reset previous outlines
            foreach (BasicUnit target in Targets) {
                // Resetting before the area moves removes the highlight from units that the new
                // position no longer covers.
                ResetOutline(target);
            }

            // Update the outline of the targets on each frame
            if (LockedToCursor) {
                // Locked mode moves the group transform and shifts the stored tiles by the same
                // cursor offset, so tile positions and detected targets stay in step.
                FollowCursor();
                UpdateCurrentTiles();
            } else if (this.AreaMovement == AreaMovement.pivot) {
                // Pivot mode keeps the origin fixed and rebuilds the tiles to face the cursor.
                RebuildPivotingArea();
            }
             
                
            Targets = DetectTargets(GetAllUnits());

            UpdateOutline();
        }

        private void OnDestroy() {

            // Delete from memory when the destroy call didn't work on time so it doesn't crash the target outliner
            if (Targets?.Any(t => t == null) == true) {
                Targets.RemoveAll(t => t == null);
            }

            // Reset previous outlines
            if (Targets != null) {
                foreach (BasicUnit target in Targets) {
                    // Without this reset, units would stay outlined after the area is gone.
                    ResetOutline(target);
                }
            }
        }

        public override void InitialiseBuildingValues() {

            // Set the mode, tiles and building properties the building
            mode = "Orthogonal";
            skillAreaTilePrefab = Resources.Load<GameObject>(string.Format("Prefabs/UI/{0}/SkillAreaTile", mode));
        }

        public override void InstantiateTiles() {
            // The group is placed at the origin's world position. Each tile is created at its own
            // position first, and SetParent keeps that world position by default.
            transform.position = GetTilesWorldPosition(Origin);
            name = "SkillTiles";
            tag = "SkillAreaTileGroup";
            foreach (Point t in Tiles) {
                Vector2 tilePosition = t;
                NewSkillTile(tilePosition.x, tilePosition.y).transform.SetParent(transform);
            }
        }

        private GameObject NewSkillTile(float posX, float posY) {

            GameObject skillTileInstance = Instantiate(skillAreaTilePrefab);

            // Show the location the tile will spawn onto screen
            skillTileInstance.transform.position = new Vector2(posX, posY);
            if (Projection.HasOffset()) {
                float[] offset = Projection.GetOffset();
                // The offset is removed only from the values used in the tile's name.
                posX -= offset[0];
                posY -= offset[1];
            }
            skillTileInstance.name = string.Format("_skillAreaTile_[{0},{1}]", posX, posY);
            skillTileInstance.tag = "SkillAreaTile";
            skillTileInstance.layer = LayerMask.NameToLayer("SkillArea");

            return skillTileInstance;
        }

        public void RebuildPivotingArea() {
            // Old tile objects are removed first so the rebuilt tiles do not overlap the previous
            // ones.
            DeleteAllTileGameObjects();

            // The computed orientation is also stored in the Orientation property. When it is
            // none, the old tiles stay deleted and nothing new is built.
            Orientation updatedOrientation = Orientation = CalculateOrientation(Origin, Cursor);
            if (updatedOrientation != Orientation.none) {
                switch (AreaShape) {
                    case AreaShape.line:
                        // The line keeps its length by reusing the current tile count.
                        BuildLineArea(Origin, Tiles.Count, updatedOrientation);
                        break;
                    case AreaShape.cone:
                        BuildConeArea(Origin, Size, updatedOrientation);
                        break;
                }
                // This runs for any shape once an orientation exists. Shapes other than line and
                // cone re-instantiate their current Tiles unchanged.
                gameObject.GetComponent<SkillArea>().GetComponent<AreaOfEffect>().InstantiateTiles();

            }
        }

        public void UpdateCurrentTiles() {

            // The tiles move with the transform: each is shifted by the cursor's offset from the
            // origin, and the cursor becomes the new origin.
            Tiles = ApplyCursorOffsetToArea();
            // Origin is updated only after the offset is applied, because ApplyCursorOffsetToArea
            // measures the offset from the old Origin.
            Origin = Cursor.Position;
        }

        protected Orientation CalculateOrientation(Point origin, ICursor cursor) {

            Vector2 originPosition = origin;
            Vector2 cursorPosition = cursor.Position;

            // Calculate the angle between the origin and the cursor. Then, determine the ortogonal orientation
            Vector2 direction = originPosition - cursorPosition;
            // Vector2.Angle is unsigned, from 0 to 180, so the sign comes from whether the cursor
            // lies below the origin.
            float inverter = cursorPosition.y < originPosition.y ? -1 : 1;
            float angle = Vector2.Angle(Vector2.right, direction) * inverter;

            Orientation orientation;
            // Example with origin (0,0): cursor (0,2) gives direction (0,-2), angle 90 and sign
            // +1, so north. Cursor (0,-2) gives -90, south. Cursor (3,0) gives direction (-3,0)
            // and angle 180, east. Cursor (-3,0) gives 0, west. At the boundaries, 45 is north,
            // 135 is east, and -45 and -135 are south.
            if (angle >= 45 && angle < 135) {
                orientation = Orientation.north;
            } else if ((angle <= -45 & angle >= -135)) {
                orientation = Orientation.south;
            } else if ((angle >= 135 && angle <= 180) || (angle <= -135 && angle >= -180)) {
                orientation = Orientation.east;
            } else if ((angle >= -45 && angle < 45)) {
                orientation = Orientation.west;
            } else {
                orientation = Orientation.none;
            }
            return orientation;
        }

        // NOTE: Exclusive for when the Projection is set to Orthogonal, otherwise will bug out
        protected Orientation LegacyCalculateOrientation(Point origin, ICursor cursor) {
            
            Orientation n;

            // Only a cursor on the same row or column gives a direction; diagonals and the origin
            // itself give none.
            if (cursor.Position.x == origin.x && cursor.Position.y > origin.y) {
                n = Orientation.north;
            } else if (cursor.Position.x == origin.x && cursor.Position.y < origin.y) {
                n = Orientation.south;
            } else if (cursor.Position.x > origin.x && cursor.Position.y == origin.y) {
                n = Orientation.east;
            } else if (cursor.Position.x < origin.x && cursor.Position.y == origin.y) {
                n = Orientation.west;
            } else {
                n = Orientation.none;
            }

            // Unlike CalculateOrientation, this method sets the Orientation property itself.
            this.Orientation = n;
            return n;
        }


        protected Point NextPointByOrientation(Point origin, Orientation orientation) {

            Point n;

            if (orientation == Orientation.north) {
                n = new Point(origin.x, origin.y + 1);
            } else if (orientation == Orientation.east) {
                n = new Point(origin.x + 1, origin.y);
            } else if (orientation == Orientation.south) {
                n = new Point(origin.x, origin.y - 1);
            } else if (orientation == Orientation.west) {
                n = new Point(origin.x - 1, origin.y);
            } else {
                // With no orientation, the same origin instance is returned.
                n = origin;
            }

            return n;
        }

        public List<GameObject> GetAllUnits() {
            return gameManager.GetUnitObjectsOnLevel();
        }

        public List<GameObject> GetAllies(List<GameObject> units) {
            // Allies and enemies are split by comparing each GameObject's tag with the Caster's
            // tag, so Caster must be set before these run.
            return units.Where(x => x.tag == Caster.tag).ToList();
        }


        public List<GameObject> GetEnemies(List<GameObject> units) {
            return units.Where(x => x.tag != Caster.tag).ToList();
        }

        public List<BasicUnit> DetectTargets(List<GameObject> units) {
            
            if (targetType == TargetType.enemies) {
                // A unit is a target when its position equals one of the Tiles, and each branch
                // adds only a side or type filter.
                return GetEnemies(units).Select(x => x.GetComponent<BasicUnit>()).Where(t => Tiles.Any(u => t.position == u)).ToList();
            } else if (targetType == TargetType.allies) {
                return GetAllies(units).Select(x => x.GetComponent<BasicUnit>()).Where(t => Tiles.Any(u => t.position == u)).ToList();
            } else if (targetType == TargetType.all) {
                return units.Select(x => x.GetComponent<BasicUnit>()).Where(t => Tiles.Any(u => t.position == u)).ToList();
            } else if (targetType == TargetType.allexceptself) {
                // The caster is excluded by instance ID rather than by position.
                return units.Select(x => x.GetComponent<BasicUnit>()).Where(t => Tiles.Any(u => t.position == u) && t.GetInstanceID() != Caster.GetInstanceID()).ToList();
            } else if (targetType == TargetType.enemyWarstreamers) {
                return GetEnemies(units).Select(x => x.GetComponent<BasicUnit>()).Where(t => Tiles.Any(u => t.position == u) && t is WarstreamerUnit).ToList();
            } else {
                Debug.LogError(string.Format("Could not detect the given Target Type: {0}", targetType.ToString()));
                // An unknown target type is logged and yields null rather than an empty list.
                return null;
            }
        }

        public void SetTargetType(TargetType type) {
            targetType = type;
        }

        protected void UpdateOutline() {
            OutlineEnemies();
        } 

        private void OutlineEnemies() {
            foreach (BasicUnit target in Targets) {
                OutlineEnemy(target);
            }
        }

        private void OutlineEnemy(BasicUnit target) {
            // Every target needs a SpriteOutline component. Outlining sets it to magenta and
            // enables it, and ResetOutline sets it to white and disables it.
            SpriteOutline outliner = target.GetComponent<SpriteOutline>();
            outliner.color = Color.magenta;
            outliner.enabled = true;
        }

        protected void ResetOutline(BasicUnit target) {
            SpriteOutline outliner = target.GetComponent<SpriteOutline>();
            outliner.color = Color.white;
            outliner.enabled = false;
        }

        public void ResetCursor() {
            Cursor = null;
        }

        public void SetCursor(ICursor cursor) {
            Cursor = cursor;
        }

        public void LockToCursor(ICursor passedCursor = null) {

            // Lock the Skill Area to the cursor
            if (passedCursor == null) {
                // With no cursor passed, the area locks to whatever Cursor already holds.
                LockedToCursor = true;
            } else {
                SetCursor(passedCursor);
                LockedToCursor = true;
            }
        }

        public void UnlockFromCursor() {
            LockedToCursor = false;
        }

        public void FollowCursor() {
            Point position = Cursor.Position;
            // The cursor's grid coordinates are used directly as world coordinates, with no
            // projection offset.
            transform.position = new Vector2(position.x, position.y);
        }

        public List<Point> ApplyCursorOffsetToArea() {
            // Example: origin (2,3) and cursor (4,3) give offset (2,0), so tile (3,3) becomes
            // (5,3). A new list is returned, and Tiles is unchanged until the caller assigns it.
            Point offset = new Point(Cursor.Position.x - Origin.x, Cursor.Position.y - Origin.y);

            var updatedArea = new List<Point>();
            Tiles.ForEach(delegate (Point element) {
                updatedArea.Add(new Point(element.x + offset.x, element.y + offset.y));
            });

            return updatedArea;
        }

        /// <summary>
        /// Explicit interface member that exposes this component's transform through IDynamicArea.
        /// </summary>
        Transform IDynamicArea.transform => transform;
    }
}
