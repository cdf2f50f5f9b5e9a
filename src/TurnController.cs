using Dorrilix.AI;
using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs rounds. Each turn takes the next unit off currentTurnsQueue and moves it to nextTurnsQueue.
/// When the current queue is empty, the next queue is sorted by speed and becomes the new round.
/// </summary>
[DefaultExecutionOrder(10)]
public class TurnController : GameManagerComponent, ITurnController
{
    //TURN CONTROLLER ATTRIBUTES
    public List<string> Players;
    public bool EnableAIPlayers;
    public List<string> AiPlayers;
    public AiPlayer AI;

    [HideInInspector]
    public int TurnCounter { get; private set; }
    [HideInInspector]
    public int RoundCounter { get; private set; }

    //TURN QUEUES:
    //the queue of the units in the current turn round. It will sort by the order of level placements
    public List<GameObject> currentTurnsQueue;

    //the queue of the units in the next turn round. It'll be sorted accordingly to units speed
    public List<GameObject> nextTurnsQueue;

    //the model go of the unit that is playing its turn right now (this is not from the turns queue itself)
    public GameObject activeUnitGo { get; private set; }
    /// <summary>
    /// Throws before the first NextTurn, while activeUnitGo is still null.
    /// </summary>
    public BasicUnit ActiveUnit { get { return activeUnitGo.GetComponent<BasicUnit>(); } }
    public string ActivePlayerTag { get; set; }
    public PlayerType ActivePlayerType { get; set; }

    void Awake()
    {
        TurnCounter = 0;
        RoundCounter = 0;
        currentTurnsQueue = new List<GameObject>();
        nextTurnsQueue = new List<GameObject>();
    }

    /// <summary>
    /// Only units whose tag is in Players join the first round, ordered by speed.
    /// </summary>
    void Start()
    {
        currentTurnsQueue = GetUnitsOnLevel();
        currentTurnsQueue = SortBySpeed(currentTurnsQueue);

        if(EnableAIPlayers)
        {
            gameObject.AddComponent<AiPlayer>();
            AI = gameObject.GetComponent<AiPlayer>();
        }
    }

	public int GetTurnNumber()
	{
		return TurnCounter;
	}

	public int GetRoundNumber()
	{
		return RoundCounter;
	}

	public List<GameObject> GetCurrentTurnQueue()
	{
		//returns a copy of the queue
		return currentTurnsQueue.ToList();
	}

	public List<GameObject> GetNextTurnQueue()
	{
		//returns a copy of the queue
		return nextTurnsQueue.ToList();
	}

    public IEnumerator NextTurn()
    {
        GameState.Instance.NewTurn();

        if (currentTurnsQueue.Count == 0)
        {
            // If both queues are empty, indexing [0] below throws ArgumentOutOfRangeException.
            NewRound();
        }
        

        activeUnitGo = currentTurnsQueue[0];
        currentTurnsQueue.RemoveAt(0);
        // The acting unit joins the next round at once, so AddUnit and RemoveUnit see it there.
        nextTurnsQueue.Add(activeUnitGo);

        BasicUnit currentUnit = activeUnitGo.GetComponent<BasicUnit>();

        TurnCounter++;


        currentUnit.UpdateUnitAttributes();
        HudManager.Instance.RefreshUnitsActionOrder();

        // This is an exact type match, so subclasses of WarstreamerUnit are skipped.
        if (currentUnit.GetType() == typeof(WarstreamerUnit))
        {
            WarstreamerUnit warstreamer = (WarstreamerUnit)currentUnit;
            if (warstreamer.Warstream != null && warstreamer.Warstream.Targets.Any())
            {
                warstreamer.UpdateWarstreamingScore();
            }
        }

        ActivePlayerTag = currentUnit.tag;
		ActivePlayerType = currentUnit.PlayerType;

        GameManager.Instance.ScoreController.UpdateOnNewTurn(TurnCounter);

        // The victory check runs after the new unit's attributes and scores are updated for this
        // turn.
        GameManager.Instance.CheckVictoryConditions();

        CameraManager.Instance.SmoothMoveTowards(currentUnit.transform.position);
        
        //if its a computer turn, we don't want the player to be able to do anything during AI's playtime
        if (EnableAIPlayers && AiPlayers.Any(ActivePlayerTag.Contains))
        {
            Debug.Log("AI turn!");
            GameState.Instance.aiPlaying = true;
            HudManager.Instance.CursorController.Cursor.SetCursorColorByPlayer(ActivePlayerTag);
            HudManager.Instance.CursorController.Cursor.DisableCursor();
            yield return new WaitForEndOfFrame();
        }
        else
        {
            HudManager.Instance.CursorController.Cursor.EnableCursor();
            GameState.Instance.aiPlaying = false;
            HudManager.Instance.CursorController.Cursor.SetCursorUnderPlayerControl(ActivePlayerTag, ActivePlayerType);

            yield return new WaitForEndOfFrame();
        }
    }

	public List<string> GetPlayers()
    {
        return Players;
    }

    public IEnumerator PlayAiTurnCoroutine()
    {
        yield return StartCoroutine(AI.PlayTurnCoroutine());
    }

    /// <summary>
    /// A newly added unit waits until the next round. Its order there is set by speed.
    /// </summary>
    public void AddUnit(GameObject unitToAdd)
    {
        nextTurnsQueue.Add(unitToAdd);
        List<GameObject> temp = SortBySpeed(nextTurnsQueue);
        nextTurnsQueue.Clear();
        nextTurnsQueue.AddRange(temp);
    }

    public void RemoveUnit(GameObject unitToRemove)
    {
        //if its the unit is in the current turn round queue
        if(currentTurnsQueue.Where(unit => unit.GetInstanceID() == unitToRemove.GetInstanceID()).SingleOrDefault() != null)
        {
            currentTurnsQueue.Remove(unitToRemove);
        }
        //it could also be inside the next turns round queue
        else
        {
            nextTurnsQueue.Remove(unitToRemove);
        }
    }
    
    /// <summary>
    /// Gets all units of all players.
    /// </summary>
    /// <returns>A List of GameObjects of all units of all players.</returns>
    public List<GameObject> GetUnitsOnLevel()
    {
        List<GameObject> allUnitsList = new List<GameObject>();

        for (int i = 0; i < Players.Count; i++)
        {
            GameObject[] currentPlayerUnits = GameObject.FindGameObjectsWithTag(Players[i]);
            allUnitsList.AddRange(currentPlayerUnits);
        }
        return allUnitsList;
    }
    
    /// <summary>
    /// Gets all units belonging to the currently acting player.
    /// </summary>
    /// <returns>All units that belong to the currently acting player.</returns>
    public List<GameObject> GetAllies()
    {
        return (GetUnitsOnLevel().Where(x => x.tag == ActivePlayerTag).ToList());
    }
    /// <summary>
    /// Get all units that belong to the enemies of the currently acting player.
    /// </summary>
    /// <returns>All units that belong to the enemies of the currently acting player</returns>
    public List<GameObject> GetEnemies()
    {
        return (GetUnitsOnLevel().Where(x => x.tag != ActivePlayerTag).ToList());
    }

    public bool BothPlayersHaveUnits()
    {
        List<GameObject> availableUnits = currentTurnsQueue.Concat(nextTurnsQueue).ToList();
        // Compares enum names as text, so renaming the player1 or player2 values breaks this
        // check.
        if (availableUnits.Any(x => x.GetComponent<BasicUnit>().PlayerType.ToString() == "player1"))
        {
            if (availableUnits.Any(y => y.GetComponent<BasicUnit>().PlayerType.ToString() == "player2"))
            {
                return true;
            }
        }

        return false;
    }

    //Generates a NEW LIST based on its params
    private List<GameObject> SortBySpeed(List<GameObject> queue)
    {
        // Faster units go first. Units with equal speed are ordered at random on every sort, so
        // two units at speed 5 may swap places between rounds.
        return queue.OrderByDescending(x => x.GetComponent<BasicUnit>().Stats.speed)
                    .ThenBy(x => System.Guid.NewGuid()).ToList();
    }

    private void NewRound()
    {
        // Draws the new round from nextTurnsQueue, so removed units drop out and added units join.
        currentTurnsQueue = SortBySpeed(nextTurnsQueue);
        RoundCounter++;
        nextTurnsQueue.Clear();
        HudManager.Instance.NewRoundAnimation();
    }

    /// <summary>
    /// A three-way quicksort by ascending speed over units[l..r]. Keys equal to the pivot are
    /// gathered in the middle.
    /// </summary>
    private void QuickSort3(ref List<GameObject> units, int l, int r) {
        // Implementação do QuickSort.        
        int i = l - 1;
        int j = r;
        int p = l - 1;
        int q = r;
        GameObject v = units[r];
        int vSpeed = v.GetComponent<BasicUnit>().Stats.speed;

        // This return comes after units[r] is read above, so r must already be a valid index even
        // for an empty range.
        if (r <= l) return;
        while (true) {
            while (units[++i].GetComponent<BasicUnit>().Stats.speed < v.GetComponent<BasicUnit>().Stats.speed);
            while (v.GetComponent<BasicUnit>().Stats.speed < units[--j].GetComponent<BasicUnit>().Stats.speed) if (j == l) break;
            if (i >= j) break;
            Swap(ref units, i, j);
            if (units[i].GetComponent<BasicUnit>().Stats.speed == v.GetComponent<BasicUnit>().Stats.speed) { p++; Swap(ref units, p, i); }
            if (v.GetComponent<BasicUnit>().Stats.speed == units[j].GetComponent<BasicUnit>().Stats.speed) { q--; Swap(ref units, j, q); }
        }
        Swap(ref units, i, r); j = i - 1; i = i + 1;
        for (int k = l; k < p; k++, j--) Swap(ref units, k, j);
        for (int k = r - 1; k > q; k--, i++) Swap(ref units, i, k);
        QuickSort3(ref units, l, j);
        QuickSort3(ref units, i, r);
    }

    
    //Used by the sort methods
    private void Swap(ref List<GameObject> list, int i, int j)
    {
        var temp = list[i];
        list[i] = list[j];
        list[j] = temp;
    }
}
