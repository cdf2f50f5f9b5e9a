using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using UnityEngine;
using Dorrilix.IngameElements.Units;
using Dorrilix.Core.Dependencies;
using Dorrilix.Core.Gameflow;

namespace Dorrilix.AI {
    /// <summary>
    /// Plays one computer turn: it waits, attacks an enemy in range or approaches the closest one,
    /// then ends the turn.
    /// </summary>
    public class AiPlayer : GameManagerLoader, IUnitProvider {

        private float[] thinkingTimeWaitLimits;
        private int[,] movementCosts;
        private Point initialPosition;

        /// <summary>
        /// The setter does nothing; the value is always read from the game manager.
        /// </summary>
        public BasicUnit activeUnit { get => GetActiveUnit(); private set { } }
        public BasicUnit GetActiveUnit() => gameManager.ActiveUnit;

        public void PlayTurn() {
            StartCoroutine(PlayTurnCoroutine());
        }

        private void Awake() {
            // Thinking time limits, in seconds, as [min, max].
            thinkingTimeWaitLimits = new float[2] { 0.3f, 1.2f };
            ReferenceGameManager();
        }

        /// <summary>
        /// The thinking time is rounded to one decimal, e.g. 0.87 becomes 0.9. The cost map is
        /// taken before the wait, and the turn is ended on every branch.
        /// </summary>
        public IEnumerator PlayTurnCoroutine() {

            // Set random thinking time
            float thinkingTime = (float)Math.Round(Random.Range(thinkingTimeWaitLimits[0], thinkingTimeWaitLimits[1]), 1);

            // Store the initial position to check against changes
            initialPosition = new Point(activeUnit.position.x, activeUnit.position.y);

            // Avoid concurrent Coroutine Sources by setting the map synchronously
            movementCosts = gameManager.BattleController.GetUnitDistanceCostMap();

            // Wait the thinking time according to the random variation between the two limits
            yield return new WaitForSeconds(thinkingTime);

            // Play the turn of the AI
            if (GetEnemiesInRange().Count > 0) {
                yield return AttackRandomEnemyInRange();
            } else {
                if (!gameManager.BothPlayersHaveUnits()) {
                    // When one side has no units left, the AI only makes a random move.
                    yield return MoveToRandomLocation();
                } else {
                    yield return MoveToClosestEnemy();
                    // Range is checked again after moving. If no enemy is reachable yet, the
                    // attack only logs.
                    yield return AttackRandomEnemyInRange();
                }
            }

            // Turn completed
            Debug.Log(string.Format("Wham! That's {0} playing. Your turn.", activeUnit.tag));

            // Notify the GameState
            Singleton<GameState>.Instance.aiPlaying = false;

            // Pass the turn
            gameManager.EndTurnAction();

            yield return null;
        }

        public List<GameObject> GetAllUnits() {
            return gameManager.GetUnitObjectsOnLevel();
        }

        public List<GameObject> GetAllies() {
            List<GameObject> allUnits = GetAllUnits();
            return allUnits.Where(x => x.tag == activeUnit.tag).ToList();
        }

        public List<GameObject> GetEnemies() {
            List<GameObject> allUnits = GetAllUnits();
            return allUnits.Where(x => x.tag != activeUnit.tag).ToList();
        }

        private BasicUnit DetectClosestUnit(List<GameObject> units) {
            BasicUnit target = null;
            // INFINITY is the unreachable sentinel. A neighbor costing INFINITY is taken only while
            // no target is set, so the first unit is returned when none can be reached.
            int smallestCost = Pathfinding.INFINITY;
            foreach (GameObject u in units) {
                BasicUnit unit = u.GetComponent<BasicUnit>();

                // Distance to a unit is measured on the tiles next to it, not its own tile.
                List<Point> neighbors = Pathfinding.GetNeighbors(unit.position);

                foreach (Point n in neighbors) {
                    // Each neighbor must lie inside the bounds of movementCosts.
                    int cost = movementCosts[n.x, n.y];
                    if (cost < smallestCost || target == null) {
                        smallestCost = cost;
                        target = unit;
                    }
                }
            }
            return target;
        }

        public IEnumerator MoveToLocation(Point destiny) {
            yield return StartCoroutine(gameManager.BattleController.MoveUnitCoroutine(destiny));
        }

        public IEnumerator MoveToRandomLocation() {
            List<Point> movementArea = gameManager.BattleController.GetCurrentMovementTiles(new Point(activeUnit.position.x, activeUnit.position.y), activeUnit.Stats.tileMovement, movementCosts);
            // Requires at least one movement tile, since Next(n) returns an index from 0 to n-1.
            Point destiny = movementArea[new System.Random().Next(movementArea.Count)];
            yield return StartCoroutine(gameManager.BattleController.MoveUnitCoroutine(destiny));
        }

        public IEnumerator MoveToClosestEnemy() {
            List<Point> neighbors = Pathfinding.GetNeighbors(DetectClosestEnemy().position);

            // Get movement tiles from the current distance map
            List<Point> movementTiles = gameManager.BattleController.GetCurrentMovementTiles(activeUnit.position, activeUnit.Stats.tileMovement, movementCosts);

            // The first approach is to get the closest tile
            int minCost = Pathfinding.INFINITY;
            // Starting from the first neighbor keeps closestNeighbor set even when every cost is
            // INFINITY. minCost then stays INFINITY, and the random fallback is taken.
            Point closestNeighbor = neighbors[0];
            foreach (Point n in neighbors) {
                int c = movementCosts[n.x, n.y];
                if (c < minCost && c != Pathfinding.INFINITY) {
                    minCost = c;
                    closestNeighbor = n;
                }
            }

            Debug.Log("Closest neighbor is " + closestNeighbor);

            // We get the smallest distance out of the distances from the movement tiles to this neighbor
            int minDistance = Pathfinding.INFINITY;
            Point bestTarget = null;
            foreach (Point m in movementTiles) {
                var unitStats = activeUnit.Stats;
                // Builds a full distance map from each candidate tile. The strict comparison keeps
                // the first tile when distances tie.
                int distance = Pathfinding.CalculateDistanceCostsMap(m, unitStats)[closestNeighbor.x, closestNeighbor.y];
                if (distance < minDistance && distance != Pathfinding.INFINITY) {

                    // Update the tile and the distance to it
                    minDistance = distance;
                    bestTarget = m;
                }
            }

            // Check whether theres a way to the target
            if (minCost == Pathfinding.INFINITY || bestTarget == activeUnit.position) {
                
                Debug.Log("Argggh! Couldn´t find a path dude :/. Moving randomly.");
                yield return StartCoroutine(MoveToRandomLocation());
            } else {
                Debug.Log($"Locking target: {DetectClosestEnemy().name}. Moving closer to {bestTarget}.");
                yield return StartCoroutine(gameManager.BattleController.MoveUnitCoroutine(bestTarget));
            }
        }

        public BasicUnit DetectClosestEnemy() {

            // Update the movements costs only if the initial position changed
            if (initialPosition != activeUnit.position) {
                gameManager.BattleController.GetUnitDistanceCostMap();
            }

            List<GameObject> allEnemies = GetEnemies();
            BasicUnit target = DetectClosestUnit(allEnemies);

            return target;
        }

        public List<GameObject> GetEnemiesInRange() {

            // Update the movements costs only if the initial position changed
            if (initialPosition != activeUnit.position) {
                gameManager.BattleController.GetUnitDistanceCostMap();
            }

            List<GameObject> allEnemies = GetEnemies();

            // Get a list of points representing the attack range of the unit
            List<Point> attackRange = gameManager.BattleController.GetSkillAreaTiles(activeUnit.position, activeUnit.BasicAttack);

            // Get all the enemies in range
            List<GameObject> enemiesInRange = allEnemies.Where(x => attackRange.Contains(x.GetComponent<BasicUnit>().position)).ToList();
            
            return enemiesInRange;
        }

        private IEnumerator AttackEnemy(GameObject target) {

            // AI units can only take their basic attack into account
            yield return activeUnit.SkillOnSingleUnit(target.GetComponent<BasicUnit>(), SkillInfo.GetSkillInfoByID(activeUnit.BasicAttack));
        }

        // NOTE: Randomly selects an enemy from the ones that are in range
        public IEnumerator AttackRandomEnemyInRange() {
            List<GameObject> enemiesInRange = GetEnemiesInRange();
            if (enemiesInRange.Count > 0) {
                // The integer overload excludes the maximum, so the index runs from 0 to Count-1.
                int targetIndex = Random.Range(0, enemiesInRange.Count);
                GameObject randomEnemy = enemiesInRange[targetIndex];
                yield return StartCoroutine(AttackEnemy(randomEnemy));
            } else {
                Debug.Log("No one in sight, can't attack!");
                yield return null;
            }
        }

        // NOTE: Selects the enemy with the lowest health from the ones that are in range
        public IEnumerator AttackEnemyWithLowestHealthInRange() {
            List<GameObject> enemiesInRange = GetEnemiesInRange();
            if (enemiesInRange.Count > 0) {
                GameObject lowestEnemy = null;
                // The strict comparison means the first enemy wins ties, and an enemy with 9999 HP
                // or more is never selected.
                int lowestHealthValue = 9999;
                foreach (GameObject enemy in enemiesInRange) {
                    int enemyHealth = enemy.GetComponent<BasicUnit>().Stats.HP;
                    if (enemyHealth < lowestHealthValue) {
                        lowestHealthValue = enemyHealth;
                        lowestEnemy = enemy;
                    }
                }
                yield return StartCoroutine(AttackEnemy(lowestEnemy));
            } else {
                yield return null;
            }
        }
    }
}
