/*
 * Draws a fixed, coloured field of tiles for a caster and tracks which units stand on it. Awake
 * loads the shared tile prefab and sets the target filter to all units. Start links the game and
 * HUD managers, finds the units whose position matches one of the Tiles, and takes the HUD cursor.
 * Update does nothing, so the target list stays as it was at Start. When the object is destroyed,
 * each target loses its outline and the caster is removed from its StreamedBy list.
 */
namespace Dorrilix.Areas
{
    using Dorrilix.Core.Managers;
    using Dorrilix.IngameElements.Units;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class WarstreamArea : AreaOfEffect, IActiveArea, IAreaOfEffect, ILoadHudManager
    {
        IHudManager hudController;

        /// <summary>
        /// Static, so every instance shares one prefab, which is reloaded on each Awake.
        /// </summary>
        static GameObject warstreamTilePrefab;
        public BasicUnit Caster { get; set; }
        public int Length { get; set; }
        public List<BasicUnit> Targets { get; set; }
        public TargetType TargetType { get; private set; }
        public ICursor Cursor { get; private set; }

        protected override void Awake()
        {
            InitialiseBuildingValues();
            // With TargetType all, every unit on a tile is caught, whatever its side.
            this.TargetType = TargetType.all;
            this.Length = 0;
        }

        protected override void Start()
        {
            ReferenceGameController();
            ReferenceHudManager();
            Targets = DetectTargets(GetAllUnits());
            // The null-conditional chain leaves Cursor null when there is no HudManager instance
            // or no cursor controller.
            Cursor = Singleton<HudManager>.Instance?.CursorController?.Cursor;
        }

        protected override void Update() { }

        private void OnDestroy()
        {
            if (Targets != null)
            {
                foreach (var unit in Targets)
                {
                    ResetOutline(unit);
                    // The cast yields null when Caster is not a WarstreamerUnit.
                    unit.StreamedBy.Remove(Caster as WarstreamerUnit);
                }
            }
        }

        public override void InitialiseBuildingValues()
        {
            mode = "Orthogonal";
            warstreamTilePrefab = Resources.Load<GameObject>($"Prefabs/UI/{mode}/WarstreamTile");
        }

        public override void InstantiateTiles()
        {
            // The group object sits at the world position of Origin and each tile is parented to
            // it, so destroying the group also removes all its tiles.
            this.transform.position = GetTilesWorldPosition(Origin);
            this.name = "WarstreamTiles";
            this.tag = "WarstreamTileGroup";
            Tiles.ForEach(t => {
                Vector2 p = t;
                NewWarstreamTile(p.x, p.y).transform.SetParent(this.transform);
            });
        }

        private GameObject NewWarstreamTile(float posX, float posY)
        {
            GameObject warstreamTile = Instantiate(warstreamTilePrefab);
            warstreamTile.transform.position = new Vector2(posX, posY);
            if (Projection.HasOffset())
            {
                float[] offsets = Projection.GetOffset();
                posX = posX - offsets[0];
                posY = posY - offsets[1];
            }
            warstreamTile.name = $"_warstreamTile_[{posX},{posY}]";
            warstreamTile.tag = "WarstreamTile";
            warstreamTile.layer = LayerMask.NameToLayer("WarstreamArea");

            // Tiles are blue for player1 and red for any other player.
            Color tilesColor = this.Caster.PlayerType == PlayerType.player1 ? Color.blue : Color.red;
            // MainModule is a struct handle whose setters write straight through to the particle
            // system, so assigning startColor on this copy changes the tile.
            var tileMain = warstreamTile.GetComponent<ParticleSystem>().main;
            tileMain.startColor = tilesColor;

            return warstreamTile;
        }

        public List<GameObject> GetAllUnits()
        {
            // Without a game manager no units are found, so DetectTargets then returns an empty
            // list.
            if (gameManager == null)
            {
                Debug.Log("Returning empty unit list");
                return new List<GameObject>();
            }

            return gameManager.GetUnitObjectsOnLevel();
        }

        public List<GameObject> GetAllies(List<GameObject> units)
        {
            // Sides are told apart only by comparing each GameObject's tag with the caster's tag.
            return units.Where(x => x.tag == Caster.tag).ToList();
        }

        public List<GameObject> GetEnemies(List<GameObject> units)
        {
            return units.Where(x => x.tag != Caster.tag).ToList();
        }

        /// <summary>
        /// Keeps the units, as BasicUnit components, whose position equals one of the Tiles;
        /// TargetType chooses enemies, allies or everyone, and any other value logs an error and
        /// returns null.
        /// </summary>
        public List<BasicUnit> DetectTargets(List<GameObject> units)
        {
            if (TargetType == TargetType.enemies)
            {
                return GetEnemies(units)
                        .Select(x => x.GetComponent<BasicUnit>())
                        .Where(t => this.Tiles.Any(u => t.position == u))
                        .ToList();
            }
            else if (TargetType == TargetType.allies)
            {
                return GetAllies(units)
                        .Select(x => x.GetComponent<BasicUnit>())
                        .Where(t => this.Tiles.Any(u => t.position == u))
                        .ToList();
            }
            else if (TargetType == TargetType.all)
            {
                return units
                        .Select(x => x.GetComponent<BasicUnit>())
                        .Where(t => this.Tiles.Any(u => t.position == u))
                        .ToList();
            }
            else
            {
                Debug.LogError($"Could not detect the given Target Type: {TargetType.ToString()}");
                return null;
            }
        }

        void UpdateOutline()
        {
            OutlineEnemies();
        }

        void OutlineEnemies()
        {
            foreach (var t in Targets)
            {
                OutlineEnemy(t);
            }
        }

        void OutlineEnemy(BasicUnit target)
        {
            var outline = target.GetComponent<SpriteOutline>();
            // Magenta with the outline enabled marks a caught unit; ResetOutline restores white
            // and hides the outline.
            outline.color = Color.magenta;
            outline.enabled = true;
        }

        void ResetOutline(BasicUnit target)
        {
            var outline = target.GetComponent<SpriteOutline>();
            outline.color = Color.white;
            outline.enabled = false;
        }

        public List<Point> ApplyCursorOffsetToArea()
        {
            // Translates every tile by the cursor's offset from Origin without changing Tiles:
            // origin (4,4) and cursor (6,3) give offset (2,-1), so tile (5,4) becomes (7,3).
            var offset = new Point { x = Cursor.Position.x - Origin.x, y = Cursor.Position.y - Origin.y };
            var updatedArea = new List<Point>();

            Tiles.ForEach(element =>
            {
                updatedArea.Add(new Point { x = element.x + offset.x, y = element.y + offset.y });
            });

            return updatedArea;
        }

        public void ReferenceHudManager()
        {
            // The singleton is used only when a GameObject named HudManager exists in the scene;
            // otherwise hudController is cleared and a warning is logged.
            if (GameObject.Find("HudManager"))
            {
                hudController = Singleton<HudManager>.Instance;
                return;
            }
            hudController = null;
            Debug.LogWarning("Couldn't reference Hud Manager.");
        }
    }
}
