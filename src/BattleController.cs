/*
 * Runs a turn-based grid battle in Unity and turns each frame's player input into unit moves,
 * skills and turn changes. BattleLoop runs turns through DoTurnCoroutine. PrepareUnit caches the
 * active unit, its start tile and its distance-cost map. Update then passes Rewired input to
 * CheckMappedBattleControls. The flags isMovementPhase, isActionsMenuActive, isActionPhase and
 * isPreparingAoe decide what Accept and Cancel do. Moving opens the actions menu, choosing a skill
 * builds an area, and a successful skill ends the turn and starts the next. Tile overlays are
 * grouped under tagged objects, so the Destroy methods can clear them by tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Rewired;

using UnityEngine;
using UnityEngine.UI;

using Dorrilix.Core.Managers;
using Dorrilix.Areas;
using Dorrilix.IngameElements.Units;
using Dorrilix.UI;

/// <summary>
/// Unity runs this component's Awake, Start and Update after components with a lower execution
/// order, such as the default of 0.
/// </summary>
[DefaultExecutionOrder(20)]
public class BattleController : Dorrilix.Core.Managers.GameManagerComponent, IBattleController {
    /// <summary>
    /// The cursor mode as text. It is compared with "Orthogonal" to choose between grid and
    /// staggered world coordinates, and it is part of the debug tile prefab path.
    /// </summary>
    string mode;
    ILevel level;

    /// <summary>
    /// The tile the active unit stood on when its turn began. Cancelling a move puts the unit back
    /// here.
    /// </summary>
    Point activeUnitOriginalPosition;
    /// <summary>
    /// Worked out once per turn from the original position and reused for movement tiles and paths.
    /// GetUnitMovementInfo replaces it with another unit's map.
    /// </summary>
    int[,] activeUnitDistanceCostsMap;

    /// <summary>
    /// Set by InstantiateActiveArea or ExecuteDefendAction and used later when Accept executes the
    /// skill.
    /// </summary>
    Skill currentSkill;
    bool isActionsMenuActive;
    bool isMovementPhase;
    bool isActionPhase;

    /// <summary>
    /// True while a dynamic area follows the cursor. Accept then fires the area skill instead of
    /// targeting a single unit.
    /// </summary>
    bool isPreparingAoe;

    BasicUnit activeUnit;
    IDynamicArea activeAoe;

    GameObject debugTilePrefab;

    GameLog GameLog;

    void Awake () {
        isActionsMenuActive = false;
        isMovementPhase = false;
        isActionPhase = false;
    }
    void Start () {
        InitialiseStart();
    }
    void Update () {
        if (activeUnit == null) return;
        // While the game is paused, a move animation plays or the AI is playing, battle controls
        // are ignored. During the AI turn only the debug controls run; otherwise only TogglePause
        // is read, so the player can still unpause.
        if (Singleton<GameState>.Instance.isGamePaused || Singleton<GameState>.Instance.playingUnitMovementAnim || Singleton<GameState>.Instance.aiPlaying) {
            if (Singleton<GameState>.Instance.aiPlaying) {
                CheckMappedDebugControls();
            } else if (GetActiveUnitInputPlayer().GetButtonDown("TogglePause")) {
                TogglePauseGame();
            }     
        } else {
            CheckMappedBattleControls();
            CheckMappedDebugControls();
        }
    }

    public override void InitialiseStart() {
        ReferenceGameManager();

        GameLog = GameObject.Find("GameLog").GetComponent<GameLog>();

        // A missing HudManager or CursorController throws NullReferenceException, and the mode
        // then falls back to "Orthogonal".
        try {
            mode = Singleton<HudManager>.Instance.CursorController.Mode.ToString();
        } catch (NullReferenceException) {
            mode = "Orthogonal";
        }
        debugTilePrefab = Resources.Load<GameObject>(string.Format("Prefabs/UI/{0}/DebugTile", mode));
        // Without a GameManager the battle does not start here, and only a warning is logged;
        // BattleStart stays public for a later start.
        if (gameManager != null) {
            BattleStart();
        } else {
            Debug.LogWarning("Delayed start due to missing GameManager.");
        }
    }

    public void BattleStart() {
        // If GameState already reports battleStarted, no second BattleLoop is started.
        if (!Singleton<GameState>.Instance.battleStarted) {
            StartCoroutine(BattleLoop());
        }
    }

    void PreBattleSetup() {
        level = gameManager.Level;

        // DoTurn starts the first turn's coroutine without waiting for it.
        DoTurn();
    }

    bool BattleEndConditions() {
        return gameManager.TurnController.BothPlayersHaveUnits();
    }

    /// <summary>
    /// Keeps running full turns, one frame apart, for as long as BattleEndConditions returns false.
    /// </summary>
    IEnumerator BattleLoop() {
        PreBattleSetup();
        GameLog.LogEvent("Battle Starts!!");

        while (!BattleEndConditions()) {
            yield return StartCoroutine(DoTurnCoroutine());
            
            yield return new WaitForEndOfFrame();
        }
    }

    void DoTurn() {
        StartCoroutine(DoTurnCoroutine());
    }

    IEnumerator DoTurnCoroutine() {
        // Waits for TurnController to pick the next unit. aiPlaying is read only after that, so it
        // reflects the new turn.
        yield return StartCoroutine(gameManager.TurnController.NextTurn());

        bool isHuman = !Singleton<GameState>.Instance.aiPlaying;

        PrepareUnit(isHuman);

        // A human turn only refreshes the menu here; from then on, input in Update drives the turn
        // until EndTurnAction. An AI turn is awaited as a whole.
        if (isHuman) {
            Singleton<BattleMenu>.Instance.RefreshMenu();
            yield return new WaitForEndOfFrame();
        } else {
            yield return gameManager.TurnController.PlayAiTurnCoroutine();
        }
        
    }

    void PrepareUnit(bool isHuman) {
        activeUnit = gameManager.ActiveUnit.GetComponent<BasicUnit>();
        activeUnitOriginalPosition = activeUnit.position;

        // The map is computed from the starting tile. Movement checks and paths later in the turn
        // reuse it, even after the unit has moved.
        activeUnitDistanceCostsMap = Pathfinding.CalculateDistanceCostsMap(activeUnitOriginalPosition, activeUnit);

        // Only humans see the reachable tiles, the basic-attack reach and the cursor jumping to
        // the unit.
        if (isHuman) {
            GetCurrentActionTiles(activeUnitOriginalPosition, activeUnit.Stats.tileMovement, activeUnitDistanceCostsMap, activeUnit.BasicAttack, true);
            Singleton<HudManager>.Instance.CursorController.Cursor.ChangePosition(activeUnitOriginalPosition);
        }

        isMovementPhase = true;
    }

    void TogglePauseGame() {
        Singleton<GameState>.Instance.isGamePaused = !Singleton<GameState>.Instance.isGamePaused;

        if (Singleton<GameState>.Instance.isGamePaused) {
            // A timeScale of 0 freezes time-scaled updates. Update keeps running, so the
            // TogglePause button can still resume the game.
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
        Singleton<HudManager>.Instance.TogglePauseOverlay();
    }

    void ToggleExitGameMenu() {
        GameObject ingameMenuParent = GameObject.Find("BattleOverlayCanvas").transform.Find("IngameMenu").gameObject;
        IngameMenu ingameMenu = ingameMenuParent.GetComponent<IngameMenu>();
        // Passes the menu's current activeSelf so IngameMenu can flip it.
        ingameMenu.ToggleQuitMenu(ingameMenuParent.activeSelf);
    }
	
	//_CONTROLS
    void CancelButtonActions() {
        // An open actions menu has priority: Cancel undoes the move. Otherwise, during the action
        // phase, it closes the skill area and goes back to the menu. In any other state nothing
        // happens.
        if (isActionsMenuActive) {
            CancelMoveAction();
        } else if (isActionPhase) {
            CancelUseSkillAction();
        }
    }

    /// <summary>
    /// Clears both phase flags, every movement, skill and reach overlay, and the actions menu.
    /// </summary>
    void ResetUnitActions() {
        isMovementPhase = false;
        isActionPhase = false;
        
        DestroySkillAreaTiles();
        DestroyMovementTiles();
        DestroyReachTiles();

        HideActionsMenu();
        Singleton<BattleMenu>.Instance.RefreshMenu();
    }

    void ResetUnitPosition() {
        activeUnit.ChangePosition(activeUnitOriginalPosition);
        isMovementPhase = true;
    }

    void CancelMoveAction() {
        HideActionsMenu();
        // ResetUnitActions clears isMovementPhase, so it is set again afterwards. The tiles are
        // then rebuilt around the original position from the cached map.
        ResetUnitActions();
        isMovementPhase = true;
        ResetUnitPosition();
        GetCurrentActionTiles(activeUnitOriginalPosition, activeUnit.Stats.tileMovement, activeUnitDistanceCostsMap, activeUnit.BasicAttack, true);
        Singleton<HudManager>.Instance.CursorController.Cursor.ChangePosition(activeUnitOriginalPosition);
    }

    public void UseSkillAction(string skillString, bool useSkillId = false) {
        // This only builds the targeting area; the skill itself runs when Accept is pressed.
        CreateActiveSkillArea(skillString, useSkillId);
    }

    public void BasicAttackAction() {
        UseSkillAction(activeUnit.BasicAttack, true);
    }

    public void DefendAction() {
        ExecuteDefendAction();
    }

    void ExecuteAttackAction(BasicUnit unit) {
        ExecuteUseSkillAction(unit);
    }
    
    void CancelBasicAttackAction() {
        CancelUseSkillAction();
    }
        
    void CancelUseSkillAction() {
        isActionPhase = false;
        isPreparingAoe = false;
        DestroySkillAreaTiles();
        DestroyReachTiles();
        ShowActionsMenu();
    }

    public void EndTurnAction() {
        // The overlays and menu are cleared before DoTurn, so the next unit starts with none of
        // them on screen.
        ResetUnitActions();
        DoTurn();
    }

    void ExecuteDefendAction() {
        // Defend is looked up by ID and targets the active unit itself.
        currentSkill = SkillInfo.GetSkillInfoByID("Defend");
        StartCoroutine(UseSkillAndPassTurnCoroutine(activeUnit, currentSkill));
    }

    void ExecuteUseSkillAction(BasicUnit unit) {
        StartCoroutine(UseSkillAndPassTurnCoroutine(unit, currentSkill));
    }

    void ExecuteAreaSkillAction(IDynamicArea area) {
        StartCoroutine(UseSkillAndPassTurnCoroutine(area, currentSkill));
    }
	
    void GetUnitMovementInfo(int posX, int posY) {
        GetUnitMovementInfo(new Point(posX, posY));
    }

    void GetUnitMovementInfo(Point position) {
        ILevel level = gameManager.Level;
        BasicUnit unit;

        // Calling GetComponent on an empty UnitsInfo cell throws NullReferenceException, which is
        // treated as "no unit".
        try {
            unit = level.UnitsInfo[position.x, position.y].GetComponent<BasicUnit>();
        } catch (NullReferenceException) {
            unit = null;
        }

        if (unit == null) {
            Debug.Log(string.Format("There is no unit in Tile[{0}, {1}]", position.x, position.y));
            Singleton<GameState>.Instance.unitUsingMovementArea = false;
            return;
        }

        // The inspected unit becomes the active unit, and its fresh map replaces the cached one
        // before its movement tiles are shown.
        int[,] distanceCostsMap = Pathfinding.CalculateDistanceCostsMap(unit.position, unit);
        activeUnitDistanceCostsMap = distanceCostsMap;

        activeUnit = unit;
        activeUnitOriginalPosition = new Point(position.x, position.y);
        GetCurrentMovementTiles(activeUnitOriginalPosition, unit.Stats.tileMovement, activeUnitDistanceCostsMap, true);
    }

    public int[,] GetUnitDistanceCostMap(BasicUnit unit = default(BasicUnit)) {
        Point originalPosition;
        // Unity's bool conversion is false for null or destroyed objects, so the active unit is
        // used by default. A fresh map is returned and the cached one is left unchanged.
        if (unit) {
            originalPosition = unit.position;
        } else {
            unit = activeUnit;
            originalPosition = activeUnit.position;
        }

        return Pathfinding.CalculateDistanceCostsMap(originalPosition, unit);
    }

    public Queue<Point> GetUnitMovementPath(Point unitPosition, Point destiny) {
        ILevel level = gameManager.Level;
        BasicUnit unit;

        try {
            unit = level.UnitsInfo[unitPosition.x, unitPosition.y].GetComponent<BasicUnit>();
        } catch (NullReferenceException) {
            unit = null;
        }

        if (unit == null) {
            Debug.Log(string.Format("There is no unit is Tile[{0}, {1}]", unitPosition.x, unitPosition.y));
            Singleton<GameState>.Instance.unitUsingMovementArea = false;
            return null;
        }

        // The path is built from the cached activeUnitDistanceCostsMap; the unit lookup above only
        // decides whether null is returned.
        return Pathfinding.CalculateUnitPath(unitPosition, destiny, activeUnitDistanceCostsMap);
    }

    public Queue<Point> GetUnitMovementPath(int unitPosX, int unitPosY, int destinyPosX, int destinyPosY) {
        return GetUnitMovementPath(new Point(unitPosX, unitPosY), new Point(destinyPosX, destinyPosY));
    }

    void GetTileInfo(int posX, int posY) {
        GetTileInfo(new Point(posX, posY));
    }

    void GetTileInfo(Point position) {
        gameManager.Level.InspectTile(position);
    }

    void GetUnitBasicInfo(BasicUnit unit) {
        Debug.Log(string.Format("Unit {0} of type {1} belongs to player {2}", unit.name, unit.unitType, unit.PlayerType));
    }

    public void MoveUnitAndShowActionsMenu(Point destiny) {
        if (activeUnit == null) return;          

        // Choosing the unit's own tile skips moving and opens the menu at once. Any other tile
        // must appear in the reachable list rebuilt from the cached map; for example, with
        // movement 3, a tile of cost 4 is rejected.
        if (activeUnit.position == destiny) {
            DeleteCurrentActionTiles();
            isMovementPhase = false;
            ShowActionsMenu();
        } else if (GetCurrentMovementTiles(activeUnit.position, activeUnit.Stats.tileMovement, activeUnitDistanceCostsMap, false).Contains(destiny)) {
            StartCoroutine(MoveUnitAndShowActionsMenuCoroutine(destiny));
            GameLog.LogEvent("Valid destination. Onwards!");
        } else {
            GameLog.LogEvent("Invalid destination, out of reach.");
        }
    }

    public IEnumerator MoveUnitCoroutine(Point destiny) {
        Point originalPosition = new Point(activeUnit.position.x, activeUnit.position.y);
        Queue<Point> path = GetUnitMovementPath(originalPosition, destiny);

        activeUnit.MovePath(path);

        // The do-while waits at least one frame before it checks the animation flag, and then
        // keeps waiting until the walk finishes.
        do {
            yield return null;
        } while (Singleton<GameState>.Instance.playingUnitMovementAnim);

        isMovementPhase = false;
    }

    /// <summary>
    /// Same as MoveUnitCoroutine, but once the walk ends it clears the overlays and opens the
    /// actions menu on the new tile.
    /// </summary>
    IEnumerator MoveUnitAndShowActionsMenuCoroutine(Point destiny) {
        Point originalPosition = new Point(activeUnit.position.x, activeUnit.position.y);
        Queue<Point> path = GetUnitMovementPath(originalPosition, destiny);

        activeUnit.MovePath(path);

        do {
            yield return null;
        } while (Singleton<GameState>.Instance.playingUnitMovementAnim);

        isMovementPhase = false;
        DeleteCurrentActionTiles();
        ShowActionsMenu();
    }

    IEnumerator UseSkillAndPassTurnCoroutine(BasicUnit target, Skill skill) {
        // For a single target, the skill's AreaSize is used as the range between caster and
        // target. SP must be at least the skill cost.
        bool isInRange = Pathfinding.IsInRange(activeUnit.position, target.position, skill.AreaSize);
        bool enoughSp = skill.Cost <= activeUnit.Attributes.Stats.SP;

        if (isInRange && enoughSp) {
            yield return activeUnit.SkillOnSingleUnit(target, skill);
            // Only a successful skill ends the turn. On failure the reasons are logged, the turn
            // stays open and the player can try again.
            EndTurnAction();
        } else {
            string reason = string.Empty;
            if (!isInRange) reason += "Target is out of range!";
            if (!enoughSp) reason += " And unit doesn't have the required skill points!";
            GameLog.LogEvent(reason);
        }

        // Cleared on both paths, so the next Accept is not sent to an area.
        isPreparingAoe = false;
    }
    
    IEnumerator UseSkillAndPassTurnCoroutine(IDynamicArea area, Skill skill) {
        bool areaAffectsUnits = area.Targets.Count != 0;
        bool canReachTarget = true; 

        bool enoughSp = skill.Cost <= area.Caster.Attributes.Stats.SP;
        // A ChargeArea must also report that its target can be reached, and that check comes
        // before all others.
        if (area is ChargeArea) {
            canReachTarget = (area as ChargeArea).TargetCanBeReached;
        }
        if (!canReachTarget) {
            GameLog.LogEvent("Can't reach the target!");
        } else if (areaAffectsUnits && enoughSp) {
            isPreparingAoe = false;
            yield return activeUnit.SkillOnArea(area, skill);
            EndTurnAction();
        } else if (skill.Name == "Warstream" && enoughSp) {
            isPreparingAoe = false;
            yield return activeUnit.SkillOnArea(area, skill);
            EndTurnAction();
        } else {
            string reason = string.Empty;
            if (!areaAffectsUnits) reason += "No unit will be affected by the Area of Effect!";
            if (!enoughSp) reason += " And unit doesn't have the required skill points!";
            GameLog.LogEvent(reason);
        }       
    }
   
    public List<Vector2> GetTilesWorldPosition(List<Point> tiles) {
        if (mode == "Orthogonal") {
            // In orthogonal mode, grid coordinates are used as world coordinates through the
            // Point-to-Vector2 cast; other modes go through the staggered projection.
            return new List<Vector2>(from x in tiles select (Vector2)x);
        } else {
            return Projection.PointListToStaggeredCoordinates(tiles);
        }
    }

    public Vector2 GetTilesWorldPosition(Point tile) {
        if (mode == "Orthogonal") {
            return new Vector2(tile.x, tile.y);
        } else {
            return Projection.PointToStaggeredCoordinate(tile);
        }
    }
    
    void ShowActionsMenu() {
        Singleton < BattleMenu >.Instance.EnableActionsMenu(activeUnit.position);

        Singleton<HudManager>.Instance.CursorController.Cursor.ChangePosition(activeUnit.position);
        // The cursor is locked on the unit while the menu is open; HideActionsMenu unlocks it.
        Singleton<HudManager>.Instance.CursorController.Cursor.LockPosition();
        isActionsMenuActive = true;
    }

    void HideActionsMenu() {
        Singleton<BattleMenu>.Instance.DisableActionsMenu();

        Singleton<HudManager>.Instance.CursorController.Cursor.UnlockPosition();
        isActionsMenuActive = false;
    }

    public List<Point> GetCurrentMovementTiles(Point origin, int unitTileMovement, int[,] distanceCostsMap, bool show = false) {
        List <Point> movementTiles = new List<Point>();

        // Scans the whole map, not only the tiles near the origin. The overlay, when shown, is
        // anchored at the active unit's position.
        for (int x = 0; x < distanceCostsMap.GetLength(0); x++) {
            for (int y = 0; y < distanceCostsMap.GetLength(1); y++) {
                int distanceCost = distanceCostsMap[x, y];

                // INFINITY marks a tile that cannot be reached; other tiles count if their cost fits
                // the movement, e.g. cost 3 with movement 3 is included and cost 4 is not.
                if (distanceCost < Pathfinding.INFINITY && distanceCost <= unitTileMovement) {
                    movementTiles.Add(new Point(x, y));
                }
            }
        }

        if (show) {
            AreaFactory.Create(AreaType.movement, activeUnit.position, movementTiles);
        }

        return movementTiles;
    }

    public List<Point> GetSkillAreaTiles(Point origin, string skillId) {
        Skill skill = SkillInfo.GetSkillInfoByID(skillId);
        return GetSkillAreaTiles(origin, skill);
    }

    public List<Point> GetSkillAreaTiles(Point origin, Skill skill) {
        List<Point> skillTiles = new List<Point>();

        // CalculateAreaMap returns a bool mask the size of the level; each true cell is in the
        // area.
        bool[,] areaMap = Pathfinding.CalculateAreaMap(origin, skill.AreaSize);
        for (int x = 0; x < areaMap.GetLength(0); x++) {
            for (int y = 0; y < areaMap.GetLength(1); y++) {
                if (areaMap[x, y]) {
                    if (!(x == origin.x && y == origin.y)) {//exclude the caster from its skill area tiles
                        skillTiles.Add(new Point(x, y));
                    }
                }
            }
        }

        return skillTiles;
    }

    List<Point> CreatePassiveSkillArea(Point origin, Skill skill, bool show = false) {
        List<Point> passiveSkillTiles = GetSkillAreaTiles(origin, skill);

        if (show) {
            // Off by default: GetCurrentActionTiles calls this for every reachable tile and draws
            // only a single merged overlay.
            AreaFactory.Create(AreaType.passiveSkill, activeUnit, passiveSkillTiles);
        }

        return passiveSkillTiles;
    }

    public void CreateActiveSkillArea(string skillString, bool getSkillById = false) {
        Skill skill;
        if (getSkillById) {
            skill = SkillInfo.GetSkillInfoByID(skillString);
        } else {
            skill = SkillInfo.GetSkillInfoByName(skillString);
        }

        HideActionsMenu();
        InstantiateActiveArea(skill);
    }

    GameObject InstantiateActiveArea(Skill skill) {
        bool isStaticArea = false;

        GameObject area;

        AreaType areaType = skill.AreaType;
        AreaShape areaShape = skill.AreaShape;
        AreaMovement movementType = skill.AreaMovement;
        
        // Every type other than dynamicSkill gets a fixed tile list around the caster, without the
        // caster's own tile.
        if (areaType != AreaType.dynamicSkill) {
            isStaticArea = true;
        }

        BasicUnit unit = activeUnit;
        Point position = activeUnit.position;

        if (isStaticArea) {
            List<Point> tiles = GetSkillAreaTiles(position, skill.Id);
            if (unit == null) {
                area = AreaFactory.Create(areaType, position, tiles);
            } else {
                area = AreaFactory.Create(areaType, unit, tiles);
            }

        } else {
            isPreparingAoe = true;

            // Charge is matched by Name and Grenade by Id. Each one creates a different area
            // component, and activeAoe points at whichever one was created.
            if (skill.Name == "Charge") {
                area = AreaFactory.Create(areaShape, unit, skill.AreaSize, Orientation.north, true, false);
                activeAoe = area.GetComponent<IMoverArea>();
            } else if (skill.Id == "Grenade") {
                area = AreaFactory.Create(areaShape, unit, skill.AreaSize, Orientation.north, false, true);

                var tmpReachArea = area.GetComponent<IReachArea>();
                tmpReachArea.LockedToCursor = true;
                // The grenade area follows the cursor; its Reach is set from GetStarArea around
                // the caster.
                tmpReachArea.Reach = tmpReachArea.GetStarArea(unit.position, 5);

                activeAoe = area.GetComponent<IReachArea>();
            } else {
                area = AreaFactory.Create(areaShape, unit, skill.AreaSize, Orientation.north, false, false);
                activeAoe = area.GetComponent<IDynamicArea>();
                // Other dynamic areas follow the cursor only when the skill's movement is free;
                // otherwise they are created without cursor locking.
                if (movementType == AreaMovement.free) {
                    activeAoe = area.GetComponent<IDynamicArea>();
                    activeAoe.LockedToCursor = true;
                }
            }

            activeAoe.SetTargetType(skill.TargetType);
        }

        // Both paths enter the action phase with this skill, so Cancel and Accept both act on it.
        currentSkill = skill;
        isActionPhase = true;

        return area;
    }

    public void DestroyMovementTiles() {
        // Every object with this tag is destroyed, including its child tiles. Unity applies
        // Destroy at the end of the frame.
        GameObject[] tilesGroups = GameObject.FindGameObjectsWithTag("MovementTileGroup");
        foreach (GameObject tileGroup in tilesGroups) {
            Destroy(tileGroup);
        }
    }

    public void DestroySkillAreaTiles() {
        GameObject[] tilesGroups = GameObject.FindGameObjectsWithTag("SkillAreaTileGroup");
        foreach (GameObject tileGroup in tilesGroups) {
            Destroy(tileGroup);
        }
    }

    public void DestroyReachTiles() {
        GameObject[] tilesGroups = GameObject.FindGameObjectsWithTag("ReachAreaTileGroup");
        foreach (GameObject tileGroup in tilesGroups) {
            Destroy(tileGroup);
        }
    }

    /// <summary>
    /// Reads the level field, so it only works after PreBattleSetup has set it. Every tile sits
    /// under one DebugTileGroup object, so DestroyDebugTiles can remove them all.
    /// </summary>
    public GameObject InstantiateDebugTiles() {
        GameObject tileGroup = new GameObject();
        List<Point> levelPoints = new List<Point>();
        tileGroup.name = "DebugTiles";
        tileGroup.tag = "DebugTileGroup";

        for (int x = 0; x < level.Width; x++) {
            for (int y = 0; y < level.Height; y++) {
                levelPoints.Add(new Point(x, y));
            }
        }

        List<Vector2> worldTiles = GetTilesWorldPosition(levelPoints);

        foreach (Vector2 tile in worldTiles) {
            GameObject debugTile = NewDebugTile(tile.x, tile.y);
            debugTile.transform.SetParent(tileGroup.transform);
        }

        return tileGroup;
    }

    GameObject NewDebugTile(float posX, float posY) {
        GameObject debugTile = Instantiate(debugTilePrefab);
        debugTile.transform.position = new Vector2(posX, posY);

        // The projection offset is removed only from the name, so the name shows grid-like values
        // while the tile keeps its world position.
        if (Projection.HasOffset()) {
            float[] offset = Projection.GetOffset();
            posX -= offset[0];
            posY -= offset[1];
        }

        debugTile.name = string.Format("_debugTile_[{0}, {1}]", posX, posY);
        debugTile.tag = "DebugTile";

        return debugTile;
    }

    public void DestroyDebugTiles() {
        GameObject[] tilesGroups = GameObject.FindGameObjectsWithTag("DebugTileGroup");
        foreach (GameObject tileGroup in tilesGroups) {
            Destroy(tileGroup);
        }
    }

    public void ShowMovementTiles(Point position, int unitTileMovement, int[,] distanceCostsMap) {
        GetCurrentMovementTiles(position, unitTileMovement, distanceCostsMap, true);
    }

    public List<Point> [] GetCurrentActionTiles(Point origin, int unitTileMovement, int [,] distanceCostsMap, string skillName, bool show = true) {
        List<Point> movementTiles = GetCurrentMovementTiles(origin, unitTileMovement, distanceCostsMap, show);
        List<Point> actionTiles = new List<Point>();

        Skill skill = SkillInfo.GetSkillInfoByID(skillName);

        // Collects the tiles the skill can hit from any reachable tile. A tile counts only if the
        // unit cannot move onto it, it is not listed yet and it is not the origin. For example, if
        // (2,3) is reachable and the attack covers its neighbours, (2,4) becomes an action tile
        // but (2,3) does not.
        foreach (Point tile in movementTiles) {
            List<Point> tmpTiles = CreatePassiveSkillArea(tile, skill);
            foreach (Point tmpTile in tmpTiles) {
                if (!movementTiles.Contains(tmpTile) && !actionTiles.Contains(tmpTile) && tmpTile != origin ) {
                    actionTiles.Add(tmpTile);
                }
            }
        }

        if (show) {
            AreaFactory.Create(AreaType.passiveSkill, activeUnit, actionTiles);
        }

        // Index 0 holds the movement tiles and index 1 the action-only tiles.
        return new List<Point>[] { movementTiles, actionTiles};
    }

    public void DeleteCurrentActionTiles() {
        DestroyMovementTiles();
        DestroySkillAreaTiles();
        DestroyReachTiles();
    }

    public Player GetActiveUnitInputPlayer() {
        // The PlayerType value is used as the Rewired player id, so each side reads its own mapped
        // controller.
        return ReInput.players.GetPlayer((int)activeUnit.PlayerType);
    }

    void CheckMappedBattleControls() {
        Player activeUnitPlayer = GetActiveUnitInputPlayer();

        if (activeUnitPlayer.GetButtonDown("OpenMenu")) {
            // OpenMenu backs out of a menu or skill first. Otherwise it closes an open quit menu
            // or toggles the exit menu.
            if (isActionsMenuActive || isActionPhase) {
                CancelButtonActions();
            } else if (Singleton<GameState>.Instance.playerUsingQuitMenu) {
                GameObject.Find("IngameMenu").GetComponent<IngameMenu>().ToggleQuitMenu(true);
            } else {
                ToggleExitGameMenu();
            }
        }

        // While the quit menu is in use, no other battle control is read.
        if (Singleton<GameState>.Instance.playerUsingQuitMenu) {
            return;
        }

        if (activeUnitPlayer.GetAxis("MoveCameraVertical") != 0) {
            Singleton<CameraManager>.Instance.MoveTowards(activeUnitPlayer.GetAxis("MoveCameraVertical"), "Vertical");
        }
        if (activeUnitPlayer.GetAxis("MoveCameraHorizontal") != 0) {
            Singleton<CameraManager>.Instance.MoveTowards(activeUnitPlayer.GetAxis("MoveCameraHorizontal"), "Horizontal");
        }

        if (activeUnitPlayer.GetButtonDown("Accept")) {
            AcceptButtonActions();
        } else if (activeUnitPlayer.GetButtonDown("Cancel")) {
            CancelButtonActions();
        }

        // Attack first opens the menu in place, which ends the movement phase. It then builds the
        // basic attack area, which hides that menu again.
        if (activeUnitPlayer.GetButtonDown("Attack")) {
            MoveUnitAndShowActionsMenu(activeUnit.position);
            BasicAttackAction();
        }

        if (activeUnitPlayer.GetButtonDown("Defend")) {
            ExecuteDefendAction();
        }

        if (activeUnitPlayer.GetButtonDown("TogglePause")) {
            TogglePauseGame();
        }

        if (activeUnitPlayer.GetButtonDown("GetTileInfo")) {
            Point cursorPosition = Singleton<HudManager>.Instance.CursorController.CursorPosition;
            GetTileInfo(cursorPosition);
        }

        if (activeUnitPlayer.GetButtonDown("EndTurn")) {
            EndTurnAction();
        }

        if (activeUnitPlayer.GetButtonDown("ToggleShowActionOrder")) {
            Singleton<HudManager>.Instance.ToggleShowActionOrder();
        }
    }

    void CheckMappedDebugControls() {
        Player activeUnitPlayer = GetActiveUnitInputPlayer();

        // Keyboard and mouse are assigned to the active Rewired player on every frame that this
        // runs.
        activeUnitPlayer.controllers.hasKeyboard = true;
        activeUnitPlayer.controllers.hasMouse = true;
    }

    void AcceptButtonActions() {
        Point cursorPosition = Singleton<HudManager>.Instance.CursorController.CursorPosition;
        BasicUnit unit = null;
        // Empty cells are checked first, so unit is null when no unit sits under the cursor.
        if (level.UnitsInfo[cursorPosition.x, cursorPosition.y] != null) {
            unit = level.UnitsInfo[cursorPosition.x, cursorPosition.y].GetComponent<BasicUnit>();
        }

        if (isMovementPhase) {
            MoveUnitAndShowActionsMenu(cursorPosition);
        } else if (isActionPhase) {
            // While an area is being prepared, Accept fires it whether or not a unit is under the
            // cursor.
            if (unit == null && isPreparingAoe) {
                ExecuteAreaSkillAction(activeAoe);
            } else if (isPreparingAoe) {
                ExecuteAreaSkillAction(activeAoe);
            } else if (unit != null) {
                // A single-target skill only fires on units of the other player; neutral and
                // friendly units are ignored.
                if (unit.PlayerType != PlayerType.neutral && unit.PlayerType != activeUnit.PlayerType) {
                    ExecuteUseSkillAction(unit);
                }
            }
        }
    }
}
