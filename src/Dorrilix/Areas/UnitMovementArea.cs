/*
 * Shows a unit's movement range as tiles. Awake loads the movement tile prefab for the orthogonal
 * mode, and a later InstantiateTiles call creates one tagged tile on the movement layer for each
 * point in Tiles, parented under this object. Start and Update are empty, so the tiles never
 * change after they are built.
 */
using UnityEngine;

namespace Dorrilix.Areas {
    public class UnitMovementArea : AreaOfEffect, IPassiveArea {

        private GameObject movementTilePrefab;

        public override void InitialiseBuildingValues() {
            // Set the mode, tiles and building properties the building
            mode = "Orthogonal";
            // InstantiateTiles uses this prefab, so it must be called after Awake.
            movementTilePrefab = Resources.Load<GameObject>(string.Format("Prefabs/UI/{0}/MovementTile", mode));
        }

        public override void InstantiateTiles() {
            // Send all the tiles created for the building of the grid to the parent
            name = "MovementTiles";
            tag = "MovementTileGroup";
            foreach (Point t in Tiles) {
                Vector2 tilePosition = t;
                NewMovementTile(tilePosition.x, tilePosition.y).transform.SetParent(transform);
            }
        }

        protected override void Awake() {
            InitialiseBuildingValues();
        }

        protected override void Start() {
        }

        protected override void Update() {
        }

        private GameObject NewMovementTile(float posX, float posY) {

            GameObject movementTileInstance = Instantiate(movementTilePrefab);

            // Show the location the tile will spawn onto screen
            movementTileInstance.transform.position = new Vector2(posX, posY);
            if (Projection.HasOffset()) {
                float[] offset = Projection.GetOffset();
                // Only the name loses the offset; the transform keeps the position set above.
                posX -= offset[0];
                posY -= offset[1];
            }
            movementTileInstance.name = string.Format("_movementAreaTile_[{0},{1}]", posX, posY);
            movementTileInstance.tag = "MovementTile";
            movementTileInstance.layer = LayerMask.NameToLayer("MovementArea");

            return movementTileInstance;
        }
    }
}
