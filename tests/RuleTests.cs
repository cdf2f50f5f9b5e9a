/*
 * Runs xUnit facts against the battle rules: physical damage, unit attributes, pathfinding, the
 * turn queue, scoring, victory checks and CSV parsing. Every fact on a Battle subclass except the
 * score ratio one calls Start() before fetching units by scene name through Unit, then reads or
 * changes controller state and checks how it responds. Private damage math is reached by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dorrilix.IngameElements.Units;
using Dorrilix.Score;
using UnityEngine;
using Xunit;

public class UnitRuleTests : Battle
{
    /// <summary>
    /// Finds the non-public instance method by name and invokes it on the attacker, passing the
    /// defender, the attacker's current physicalAttack, critical, a fixed 0 and evasion, in that
    /// order.
    /// </summary>
    static int Damage(BasicUnit attacker, BasicUnit defender, int critical = 0, int evasion = 0)
    {
        MethodInfo calculate = typeof(BasicUnit).GetMethod("CalculatePhysicalDamage", BindingFlags.Instance | BindingFlags.NonPublic);
        return (int)calculate.Invoke(attacker, new object[] { defender, attacker.Stats.physicalAttack, critical, 0, evasion });
    }

    [Fact]
    public void DamageWeighsEvasionClassDefenceAndCriticals()
    {
        Start();
        BasicUnit tank = Unit("player1_Tank");

        // An evasion argument of 100 is expected to cancel the hit entirely.
        Assert.Equal(0, Damage(Unit("player2_Sapper"), tank, evasion: 100));
        Assert.Equal(18 - 6, Damage(Unit("player2_Sapper"), tank));
        Assert.Equal(12 - 6, Damage(Unit("player2_Raider"), tank));
        Assert.Equal(1, Damage(Unit("player2_Broadcaster"), tank));
        // A critical of 100 raises the Sapper's hit on the tank from 12 to 15.
        Assert.Equal(12 + 3, Damage(Unit("player2_Sapper"), tank, critical: 100));
    }

    [Fact]
    public void AttributesApplyClassesBuffsEffectsAndSpRecovery()
    {
        Start();
        UnitAttributes brawler = Unit("player1_Brawler").Attributes;

        Assert.True(brawler.Stats.canWade);
        Assert.True(Unit("player1_Streamer").Stats.canCrossWater);
        Assert.True(Unit("player1_Streamer").Attributes.InitialStats.canFly && Unit("player1_Streamer").Stats.canFly);
        Assert.True(Unit("player2_Broadcaster").Stats.canCrossWater);
        Assert.False(Unit("player1_Tank").Stats.canCrossWater);

        // The attack buff lasts two updates and the speed buff one, so the two expire at different
        // steps.
        brawler.ApplyBuff("physicalAttack", 1.5f, 2);
        brawler.ApplyBuff("speed", 1.05f, 1);
        Assert.Equal(9, brawler.Stats.physicalAttack);
        // The expected 10 is above 9 × 1.05 = 9.45, where 9 is the speed the later assertion shows
        // once the buff is gone.
        Assert.Equal(10, brawler.Stats.speed);
        brawler.UpdateBuffStatus();
        Assert.Equal(9, brawler.Stats.physicalAttack);
        Assert.Equal(9, brawler.Stats.speed);
        brawler.UpdateBuffStatus();
        Assert.Equal(6, brawler.Stats.physicalAttack);
        Assert.Empty(brawler.AppliedBuffs);

        // The assertions fit stacked durations, 2 + 3 = 5, counted down once per update: four
        // updates leave 1, and the fifth removes the effect.
        brawler.AddPropagandaEffect("Martyrdom", 2);
        brawler.AddPropagandaEffect("Martyrdom", 3);
        for (int turn = 0; turn < 4; turn++) brawler.UpdatePropagandaEffects();
        Assert.Equal(1, brawler.WarstreamingEffects["Martyrdom"]);
        brawler.UpdatePropagandaEffects();
        Assert.Empty(brawler.GetPropagandaEffects());

        brawler.Stats.SP = 5;
        // Recovering from 5 returns the 7 points gained and leaves 12.
        Assert.Equal(7, brawler.RecoverSkillPoints());
        Assert.Equal(12, brawler.Stats.SP);
        brawler.Stats.SP = 18;
        // Starting from 18 ends at 20, not 25, so recovery stops at 20.
        brawler.RecoverSkillPoints();
        Assert.Equal(20, brawler.Stats.SP);
    }

    [Fact]
    public void EveryPathInReachStepsThroughTheCheapestNeighbours()
    {
        Start();
        // Flattens the grid row by row: with a width of 10, index 13 becomes (3, 1).
        var tiles = Enumerable.Range(0, Game.Level.Width * Game.Level.Height).Select(i => new Point(i % Game.Level.Width, i / Game.Level.Width)).ToList();

        foreach (BasicUnit unit in new[] { Unit("player1_Brawler"), Unit("player2_Raider") })
        {
            foreach (Point origin in tiles.Where(t => Game.Level.UnitsInfo[t.x, t.y] == null))
            {
                int[,] costs = Pathfinding.CalculateDistanceCostsMap(origin, unit);
                foreach (Point destiny in tiles.Where(t => t != origin && costs[t.x, t.y] <= unit.Stats.tileMovement))
                {
                    Point[] path = Pathfinding.CalculateUnitPath(origin, destiny, costs).ToArray();
                    // Assert.All passes each step with its index in the skipped sequence, so
                    // path[i] is the point before it; that point's cost must equal the lowest cost
                    // among the step's neighbours, so the path always moves to a cheapest
                    // neighbour.
                    Assert.All(path.Skip(1), (step, i) => Assert.Equal(Pathfinding.GetNeighbors(step).Min(n => costs[n.x, n.y]), costs[path[i].x, path[i].y]));
                }
            }
        }
        Assert.Equal(4, Pathfinding.CalculateDistanceCostsMap(new Point(5, 7), Unit("player1_Streamer"))[7, 9]);
    }

    [Fact]
    public void TurnQueueTakesUnitsOutAndAddsThemToTheNextRoundBySpeed()
    {
        Start();
        var turns = Game.GetComponent<TurnController>();
        GameObject raider = GameObject.Find("player2_Raider"), tank = GameObject.Find("player1_Tank");

        // After both removals the next queue is empty, which is what the later ordering check
        // starts from.
        turns.RemoveUnit(raider);
        turns.RemoveUnit(GameObject.Find("player1_Brawler"));
        Assert.DoesNotContain(raider, turns.GetCurrentTurnQueue());
        Assert.Empty(turns.GetNextTurnQueue());

        turns.AddUnit(tank);
        turns.AddUnit(raider);
        // The raider comes first although the tank was added first, so the next queue is not kept
        // in insertion order; the tank also stays in the current queue.
        Assert.Equal(new[] { raider, tank }, turns.GetNextTurnQueue());
        Assert.Contains(tank, turns.GetCurrentTurnQueue());
    }
}

public class ScoreRuleTests : Battle
{
    /// <summary>
    /// Builds a two-player score that differs only in warfare points.
    /// </summary>
    static GameScore Points(float p1Warfare, float p2Warfare)
    {
        return new GameScore(new PlayerScore(0, "player1", 0, p1Warfare), new PlayerScore(1, "player2", 0, p2Warfare));
    }

    [Fact]
    public void RatioMovesAtMostTheStepAndIsRounded()
    {
        var ratio = new ScoreRatio();
        float[] even = { 0.5f, 0.5f };

        // The unweighted ratio 30 / 100 = 0.3 lies 0.2 from the previous 0.5, so a step of 0.1
        // stops at 0.4.
        Assert.Equal(0.4f, ratio.CalculateScoreRatio(0.1f, even, Points(30, 70), ScoreType.Warfare), 5);
        Assert.Equal(0.3f, ratio.CalculateScoreRatio(0.1f, new[] { 0.5f, 0.35f }, Points(30, 70), ScoreType.Warfare), 5);
        // 1 / 3 = 0.333… is expected rounded to 0.33.
        Assert.Equal(0.33f, ratio.CalculateUnweightedScoreRatio(Points(1, 2), ScoreType.Warfare), 5);
        Assert.Equal(0f, ratio.CalculateUnweightedScoreRatio(Points(0, 5), ScoreType.Warfare), 5);
        // With no points on either side the ratio falls back to an even 0.5.
        Assert.Equal(0.5f, ratio.CalculateUnweightedScoreRatio(Points(0, 0), ScoreType.Propaganda), 5);
    }

    /// <summary>
    /// Looks up the component again on every access.
    /// </summary>
    ScoreController Score { get { return Game.GetComponent<ScoreController>(); } }

    [Fact]
    public void HistoryKeepsCopiesAndRejectsAWrongTurn()
    {
        Start();
        GameScore current = Score.Score;

        // Assert.Throws<Exception> matches only the exact Exception type, not a subclass.
        Assert.Throws<Exception>(() => Score.AddScoreToHistory(5, current));
        current.PlayerScores[0].WarfarePoints = 40;
        // Changing the live score after storing it leaves the stored entry at 0.
        Assert.Equal(0f, Score.ScoreHistory.Last().PlayerScores[0].WarfarePoints);
    }

    [Fact]
    public void KillsAndWarstreamsScoreWithTheirEffects()
    {
        Start();
        ScoreController score = Score;
        BasicUnit raider = Unit("player2_Raider");
        raider.Attributes.AddPropagandaEffect("Martyrdom", 2);

        score.UpdateScoreOnKillingUnit(raider);
        // Killing the Martyrdom-marked raider credits player1 with 400 warfare and 80 propaganda
        // points.
        Assert.Equal(10f * 10 * 4, score.Score.PlayerScores[0].WarfarePoints);
        Assert.Equal(2f * 10 * 4, score.Score.PlayerScores[0].PropagandaPoints);

        // Drives two end turns and a Warstream cast through scripted input so the streamer has
        // targets.
        Play("EndTurn", "EndTurn", "Accept", "click Skills_btn", "click Warstream (8 SP)", "Accept");
        var streamer = (WarstreamerUnit)Unit("player1_Streamer");
        Assert.Equal(3, streamer.Warstream.Targets.Count);
        Unit("player1_Brawler").Attributes.AddPropagandaEffect("CharacterFocus", 2);
        streamer.Attributes.AddPropagandaEffect("StreamPiracy", 2);
        float before = score.Score.PlayerScores[0].PropagandaPoints;

        score.UpdateScoreOnOngoingWarstream(streamer);

        // The 0.67 and 0.33 shares are compared to three decimal places.
        Assert.Equal(20f * 0.67f * (1 + 1.2f + 1), score.Score.PlayerScores[0].PropagandaPoints - before, 3);
        // Player2's total is compared without a baseline, so it must be zero before this update.
        Assert.Equal(20f * 0.33f * (1 + 1.2f + 1), score.Score.PlayerScores[1].PropagandaPoints, 3);
    }

    [Fact]
    public void VictoriesNeedTheWholeWindowPastTheThresholdAndWarnBefore()
    {
        Start();
        ScoreController score = Score;

        // One 0.5 entry in a five-entry window blocks victory, yet the four 0.8 entries still log
        // the warning.
        score.WeightedRatioHistory = new Queue<float[]>(new[] { 0.5f, 0.8f, 0.8f, 0.8f, 0.8f }.Select(r => new[] { r, 0.5f }));
        Assert.False(score.AnyPlayerOverScoreAndTurnThreshold());
        Assert.Contains("P1 is close to a Propaganda Victory!!!", LogLines);

        score.WeightedRatioHistory = new Queue<float[]>(Enumerable.Repeat(new[] { 0.5f, 0.2f }, 5));
        score.Score.PlayerScores[1].WarfarePoints = 50;
        Assert.True(score.AnyPlayerOverScoreAndTurnThreshold());
        Assert.Equal(Tuple.Create("player2", "Warfare"), score.GetScoreVictoryValues());

        // Four entries, one short of the window, never trigger victory.
        score.WeightedRatioHistory = new Queue<float[]>(Enumerable.Repeat(new[] { 0.2f, 0.2f }, 4));
        Assert.False(score.AnyPlayerOverScoreAndTurnThreshold());

        score.VictoryOverThresholdTurns = 1;
        score.WeightedRatioHistory = new Queue<float[]>(new[] { new[] { 0.5f, 0.5f } });
        Play("EndTurn");
        // With the window set to one turn, ending a turn leaves a single entry in the queue.
        Assert.Single(score.WeightedRatioHistory);
    }
}

public class CsvReaderTests
{
    [Fact]
    public void ValuesAreIntsFloatsOrText()
    {
        List<Dictionary<string, object>> rows = CSVReader.Read("Data/Sample");

        Assert.Equal(2, rows.Count);
        // Assert.Equal on object values uses Equals, so Count must be parsed as an int and Rate as
        // a float, not a double.
        Assert.Equal(3, rows[0]["Count"]);
        Assert.Equal(-1, rows[1]["Count"]);
        Assert.Equal(0.5f, rows[0]["Rate"]);
        Assert.Equal(2.25f, rows[1]["Rate"]);
        Assert.Equal("plain text", rows[0]["Note"]);
        Assert.Equal("", rows[1]["Note"]);
    }
}
