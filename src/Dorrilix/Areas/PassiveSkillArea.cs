/*
 * Shows a skill area that stays where it is built. Awake loads the tile prefab for the orthogonal
 * mode, and a later call to InstantiateTiles creates one tile per point of the inherited Tiles
 * list as a child of this object. Start and Update are empty, so nothing is rebuilt or moved once
 * the tiles exist.
 */
using UnityEngine;
using UnityEngine.Events;

using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;

namespace Dorrilix.Areas {
    public class PassiveSkillArea : AreaOfEffect, IPassiveArea {

        private GameObject skillTilePrefab;

        // -------
        // METODOS
        // -------

        public override void InitialiseBuildingValues() {

            // Set the mode, tiles and building properties the building
            mode = "Orthogonal";
            // InstantiateTiles instantiates this prefab, so it must run after Awake has loaded it.
            skillTilePrefab = Resources.Load<GameObject>(string.Format("Prefabs/UI/{0}/SkillAreaTile", mode));
        }

        public override void InstantiateTiles() {

            // Send all the tiles created for the building of the grid to the parent
            name = "SkillTiles";
            tag = "SkillAreaTileGroup";
            foreach (Point t in Tiles) {
                Vector2 tilePosition = t;
                NewSkillTile(tilePosition.x, tilePosition.y).transform.SetParent(transform);
            }
        }

        protected override void Awake() {
            InitialiseBuildingValues();
        }

        protected override void Start() {
        }

        protected override void Update() {
        }

        private GameObject NewSkillTile(float posX, float posY) {

            GameObject skillTileInstance = Instantiate(skillTilePrefab);

            // Show the location the tile will spawn onto screen
            skillTileInstance.transform.position = new Vector2(posX, posY);
            if (Projection.HasOffset()) {
                float[] offset = Projection.GetOffset();
                // The offset is removed only from the values used in the name. The tile keeps the
                // unadjusted position set above, so its name and its transform can differ by the
                // offset.
                posX -= offset[0];
                posY -= offset[1];
            }
            skillTileInstance.name = string.Format("_skillAreaTile_[{0},{1}]", posX, posY);
            skillTileInstance.tag = "SkillAreaTile";
            skillTileInstance.layer = LayerMask.NameToLayer("SkillArea");

            return skillTileInstance;
        }

    }
}
