/*
 * Declares the contracts the game's scripts share through the game manager: the level and its
 * grids, battle actions with movement and skill-area queries, turn order, HUD feedback, the
 * cursor, and the steps that build an area. Members pass grid positions as Point and units as
 * BasicUnit. Those that return IEnumerator have the form Unity runs as coroutines. Four interfaces
 * declare no members.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dorrilix.IngameElements.Units;

/// <summary>
/// What the scripts reach through the game manager: the level, the active unit and the four
/// controllers.
/// </summary>
public interface IGameManager
{
    ILevel Level { get; }
    BasicUnit ActiveUnit { get; }
    IBattleController BattleController { get; }
    ITurnController TurnController { get; }
    Dorrilix.Score.IScoreController ScoreController { get; }

    bool BothPlayersHaveUnits();
    void EndTurnAction();
    List<string> GetPlayers();
    List<GameObject> GetUnitObjectsOnLevel();
}

public interface ILoadGameManager
{
    void LoadGameManager(IGameManager controller);
}

public interface ILoadHudManager
{
}

public interface IGameManagerComponent
{
}

/// <summary>
/// Width × Height grids indexed [x, y], with y = 0 as the bottom row.
/// </summary>
public interface ILevel
{
    int Width { get; }
    int Height { get; }
    Terrain[,] TerrainInfo { get; }
    GameObject[,] UnitsInfo { get; }
    GameObject[,] ObjectsInfo { get; }

    void InspectTile(Point position);
}

public interface ILevelController
{
    string GetLevelName();
    ILevel LoadLevel(string levelName);
}

public interface IBattleController
{
    void BasicAttackAction();
    void DefendAction();
    void EndTurnAction();
    void UseSkillAction(string skillString, bool useSkillId = false);
    /// <summary>
    /// The default argument is null, so a caller may omit the unit; the returned int[,] has the
    /// type GetCurrentMovementTiles takes as its cost map.
    /// </summary>
    int[,] GetUnitDistanceCostMap(BasicUnit unit = default(BasicUnit));
    /// <summary>
    /// Returns an IEnumerator, so a caller drives the move as a coroutine, for example through a
    /// MonoBehaviour's StartCoroutine.
    /// </summary>
    IEnumerator MoveUnitCoroutine(Point destiny);
    List<Point> GetCurrentMovementTiles(Point origin, int unitTileMovement, int[,] distanceCostsMap, bool show = false);
    List<Point> GetSkillAreaTiles(Point origin, string skillId);
}

public interface ITurnController
{
    string ActivePlayerTag { get; }
    BasicUnit ActiveUnit { get; }

    IEnumerator NextTurn();
    IEnumerator PlayAiTurnCoroutine();
    bool BothPlayersHaveUnits();
    void RemoveUnit(GameObject unitToRemove);
    List<GameObject> GetUnitsOnLevel();
    List<GameObject> GetCurrentTurnQueue();
    List<GameObject> GetNextTurnQueue();
    List<string> GetPlayers();
}

public interface IHudManager
{
    void ShowDamage(int numDamage, Vector3 position);
    void ShowPropagandaIncrease(int propagandaIncrease, Vector3 position, PlayerType playerType);
    void RefreshScore();
}

public interface ICursor
{
    Point Position { get; }
    Point PreviousPosition { get; }
    Vector2 WorldPosition { get; }

    void ChangePosition(Point newPosition);
    void EnableCursor();
    void DisableCursor();
    void LockPosition();
    void UnlockPosition();
    void SetCursorColorByPlayer(string player);
    void SetCursorUnderPlayerControl(string playerTag, PlayerType playerType);
}

public interface ICursorController
{
}

public interface IUnitAttributes
{
}

/// <summary>
/// The building steps AreaFactory runs on every area it creates.
/// </summary>
public interface IAreaOfEffect
{
    AreaType AreaType { get; set; }
    Point Origin { get; set; }

    void InitialiseBuildingValues();
    void InstantiateTiles();
    void InitialiseCustomArea(Point origin, List<Point> tiles);
    /// <summary>
    /// Size defaults to 1 for square and star areas; line and cone builders take both a size and an
    /// Orientation, with no defaults.
    /// </summary>
    void BuildSquareArea(Point origin, int size = 1);
    void BuildStarArea(Point origin, int size = 1);
    void BuildLineArea(Point origin, int size, Orientation orientation);
    void BuildConeArea(Point origin, int size, Orientation orientation);
}
