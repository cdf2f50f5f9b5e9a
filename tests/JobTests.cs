/*
 * Plays whole battles through the Battle base class: each test starts a fresh battle scene, drives
 * it with the command strings a player would send, then checks unit state, the Level grids, UI
 * text and the captured log. JobTests covers the opening state, cursor, movement, cancel, attack
 * and defend; SkillJobTests covers the skills; FlowJobTests covers turns, rounds, HUD toggles,
 * pause, menus, camera, the computer player and victories; ViewJobTests covers isometric and
 * staggered projection, debug tiles and scene loading. Positions refer to the starting layout,
 * where player1_Brawler acts first from (7,5).
 */
using System.Linq;
using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test for each job of the game, played through the example's scene and commands.
/// </summary>
public class JobTests : Battle
{
    /// <summary>
    /// Finds a Text by its path below BattleOverlayCanvas.
    /// </summary>
    static Text Label(string path)
    {
        return GameObject.Find("BattleOverlayCanvas").transform.Find(path).GetComponent<Text>();
    }

    [Fact]
    public void BattleStartsWithTheFastestUnitsTurn()
    {
        Start();

        Assert.Contains("Battle Starts!!", LogLines);
        ILevel level = Game.Level;
        Assert.Equal(20, level.Width);
        Assert.Equal(TerrainType.bridge, level.TerrainInfo[9, 5].terrainType);
        Assert.Equal("player2_Raider", level.UnitsInfo[12, 5].name);
        Assert.Equal("Chest", level.ObjectsInfo[8, 8].name);
        Assert.Equal("player1_Brawler", Active.name);
        // The active brawler is not in the queue; these are the seven units still to act, in
        // order.
        Assert.Equal(new[] { "player2_Raider", "player1_Streamer", "player2_Broadcaster", "player1_Grenadier", "player2_Sapper", "player1_Tank", "player2_Juggernaut" },
            Game.TurnController.GetCurrentTurnQueue().Select(u => u.name));
        // The cursor opens on the active unit's tile and shows player 1's colour.
        Assert.Equal(new Point(7, 5), CursorAt);
        Assert.Equal(Color.blue, GameObject.Find("Cursor").GetComponent<SpriteRenderer>().color);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("MovementTile"));
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("SkillAreaTile"));
        Transform menu = BattleMenu.Instance.transform;
        Assert.Equal("Melee Attack", menu.Find("ActionsPanel/Attack_btn/Text").GetComponent<Text>().text);
        // Each skill button's first child reads the skill's name and SP cost.
        Assert.Equal(new[] { "Barrage (6 SP)", "Charge (5 SP)" },
            menu.Find("SkillsPanel/SkillsSubmenu").Cast<Transform>().Select(b => b.GetChild(0).GetComponent<Text>().text));
        Assert.Equal("P1 Score: 0", Label("Score/Player1Score/Score").text);
        Assert.Equal("P2 Score: 0", Label("Score/Player2Score/Score").text);
        Assert.DoesNotContain(LogLines, l => l.Contains("Exception"));
    }

    [Fact]
    public void CursorMovesByActionsAxesAndMouseInsideTheLevel()
    {
        Start();

        Play("MoveUp", "MoveLeft");
        // From (7,5), MoveUp and MoveLeft each move one tile, to (6,6).
        Assert.Equal(new Point(6, 6), CursorAt);
        // Two axis moves in a row shift the cursor only once, to (7,6). After waiting 0.3 s a
        // horizontal move goes through to (8,6), yet the vertical move straight after it is held
        // back again.
        Play("MoveHorizontal 1", "MoveHorizontal 1");
        Assert.Equal(new Point(7, 6), CursorAt);
        Play("wait 0.3", "MoveHorizontal 1", "MoveVertical -1");
        Assert.Equal(new Point(8, 6), CursorAt);
        // The pointer at screen (100,900) puts the cursor on the tile under it, the floor of the
        // camera's world point.
        Play("mouse 100 900");
        Vector3 pointed = Camera.main.ScreenToWorldPoint(new Vector3(100, 900, 0));
        Assert.Equal(new Point(Mathf.FloorToInt(pointed.x), Mathf.FloorToInt(pointed.y)), CursorAt);
        // (19,11) is the top-right tile of the 20 × 12 level, so further right and up moves leave
        // the cursor there.
        CursorTo(19, 11);
        Play("MoveRight", "MoveUp");
        Assert.Equal(new Point(19, 11), CursorAt);

        CursorTo(7, 5);
        // Accept on the unit's own tile opens the actions menu, and while it is open neither keys
        // nor the mouse move the cursor.
        Play("Accept", "MoveLeft", "mouse 0 0");
        Assert.Equal(new Point(7, 5), CursorAt);
    }

    [Fact]
    public void UnitWalksAPathToATileInReach()
    {
        Start();
        BasicUnit brawler = Active;

        // (7,9) is rejected: the log says so and the brawler stays on (7,5).
        CursorTo(7, 9);
        Play("Accept");
        Assert.Contains("Invalid destination, out of reach.", LogLines);
        Assert.Equal(new Point(7, 5), brawler.position);

        CursorTo(11, 5);
        // Four tiles east is accepted; the unit grid moves the brawler from [7,5] to [11,5], the
        // actions menu opens and the movement tiles go.
        Play("Accept");
        Assert.Contains("Valid destination. Onwards!", LogLines);
        Assert.Equal(new Point(11, 5), brawler.position);
        Assert.Same(brawler.gameObject, Game.Level.UnitsInfo[11, 5]);
        Assert.Null(Game.Level.UnitsInfo[7, 5]);
        Assert.True(BattleMenu.Instance.isActionsMenuActive);
        Assert.Empty(GameObject.FindGameObjectsWithTag("MovementTile"));
    }

    [Fact]
    public void AcceptOnItsOwnTileOpensTheMenuWhereItStands()
    {
        Start();

        Play("Accept");

        Assert.Equal(new Point(7, 5), Active.position);
        Assert.True(BattleMenu.Instance.isActionsMenuActive);
    }

    [Fact]
    public void CancelPutsTheUnitBackAndDropsASkillArea()
    {
        Start();
        CursorTo(9, 5);
        // Cancel after a move puts the brawler back on (7,5), closes the menu and shows its
        // movement tiles again.
        Play("Accept", "Cancel");

        Assert.Equal(new Point(7, 5), Active.position);
        Assert.False(BattleMenu.Instance.isActionsMenuActive);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("MovementTile"));

        // Picking Barrage shows its tiles; OpenMenu then removes the skill-area group and returns
        // to the actions menu.
        Play("Accept", "click Skills_btn", "click Barrage (6 SP)");
        Assert.NotNull(GameObject.Find("SkillTiles"));
        Play("OpenMenu");
        Assert.Empty(GameObject.FindGameObjectsWithTag("SkillAreaTileGroup"));
        Assert.True(BattleMenu.Instance.isActionsMenuActive);
    }

    [Fact]
    public void BasicAttackDamagesAndKillsAndPassesTheTurn()
    {
        Start();
        BasicUnit raider = Unit("player2_Raider");

        // Clicking Attack_btn alone changes no HP; the Attack command then aims from (7,5), where
        // (12,5) is out of range, and two Cancels back out.
        Play("click Attack_btn");
        Assert.Equal(0, raider.Stats.HP - raider.InitialStats.HP);
        Play("Attack");
        CursorTo(12, 5);
        Play("Accept");
        Assert.Contains("Target is out of range!", LogLines);
        Play("Cancel", "Cancel");

        // From (11,5) the raider on (12,5) is adjacent, so the melee attack lands and the turn
        // passes to the raider.
        CursorTo(11, 5);
        Play("Accept", "click Melee Attack");
        CursorTo(12, 5);
        Play("Accept");
        Assert.True(raider.Stats.HP < raider.InitialStats.HP);
        Assert.Contains(raider.Stats.HP.ToString(), LogLines.First(l => l.Contains("received, HP left")));
        // The health bar's fill is the fraction of HP left.
        Assert.Equal((float)raider.Stats.HP / raider.InitialStats.HP, raider.transform.parent.Find("HealthBar/Background/Bar").GetComponent<Image>().fillAmount);
        Assert.Equal("player2_Raider", Active.name);

        // Zero damage shows as a falling Miss! text.
        HudManager.Instance.ShowDamage(0, Vector3.zero);
        Assert.Contains(Object.FindObjectsOfType(typeof(FallingTextEffect)), t => ((FallingTextEffect)t).Text.text == "Miss!");
        raider.Stats.HP = 1;
        // Seven turns end, the raider's and the six queued after it, bringing back the brawler,
        // still on (11,5).
        Play("EndTurn", "EndTurn", "EndTurn", "EndTurn", "EndTurn", "EndTurn", "EndTurn");
        Assert.Equal("player1_Brawler", Active.name);
        Play("Attack");
        CursorTo(12, 5);
        Play("Accept");
        // Compared with == rather than Assert.Null, as a destroyed Unity object equals null only
        // through that operator.
        Assert.True(raider == null);
        // The dead raider leaves both turn queues and the unit grid, and player 1 gains warfare
        // points.
        Assert.DoesNotContain(Game.TurnController.GetCurrentTurnQueue().Concat(Game.TurnController.GetNextTurnQueue()), u => u.name == "player2_Raider");
        Assert.True(Game.Level.UnitsInfo[12, 5] == null);
        Assert.Equal(100f, Game.GetComponent<Dorrilix.Score.ScoreController>().Score.PlayerScores[0].WarfarePoints);
    }

    [Fact]
    public void DefendRaisesDefenceUntilTheUnitsNextTurn()
    {
        Start();
        BasicUnit brawler = Active;

        Play("Defend");

        // Defence 3 raised to 125% is 3.75, shown as 4.
        Assert.Contains("Applied Buff physicalDefense 125% for 1 turns!", LogLines);
        Assert.Equal(4, brawler.Stats.physicalDefense);
        Assert.Equal("player2_Raider", Active.name);
        // The raider uses Defend too, passing its turn; six more ended turns bring back the
        // brawler, whose defence is 3 again.
        Play("Accept", "click Defend_btn");
        Play("EndTurn", "EndTurn", "EndTurn", "EndTurn", "EndTurn", "EndTurn");
        Assert.Same(brawler, Active);
        Assert.Equal(3, brawler.Stats.physicalDefense);
    }
}

public class SkillJobTests : Battle
{
    static Dorrilix.Score.ScoreController Score { get { return Game.GetComponent<Dorrilix.Score.ScoreController>(); } }

    void EndTurnsUntil(string unitName)
    {
        // Eight turns cover one full round of the eight units, so the loop stops even if the unit
        // never becomes active.
        for (int turn = 0; turn < 8 && Active.name != unitName; turn++) Play("EndTurn");
    }

    [Fact]
    public void SkillsMenuListsSkillsAndKeepsTheTurnWithoutTargetsOrSp()
    {
        Start();

        Play("Accept", "click Skills_btn");
        Transform submenu = BattleMenu.Instance.transform.Find("SkillsPanel/SkillsSubmenu");
        Assert.True(submenu.gameObject.activeInHierarchy);
        // The brawler has two skills, Barrage and Charge.
        Assert.Equal(2, submenu.childCount);

        Play("click Barrage (6 SP)");
        // Barrage lays nine tiles; no unit stands in them, so Accept is refused and the brawler
        // keeps its turn.
        Assert.Equal(9, GameObject.Find("SkillTiles").transform.childCount);
        Play("Accept");
        Assert.Contains("No unit will be affected by the Area of Effect!", LogLines);
        Assert.Equal("player1_Brawler", Active.name);

        // With the raider beside it on (8,5) a target now exists, but 5 SP is below Barrage's 6,
        // so the skill is refused and no SP is spent.
        Unit("player2_Raider").ChangePosition(new Point(8, 5));
        Active.Stats.SP = 5;
        Play("Cancel", "click Skills_btn", "click Barrage (6 SP)", "Accept");
        Assert.Contains(" And unit doesn't have the required skill points!", LogLines);
        Assert.Equal("player1_Brawler", Active.name);
        Assert.Equal(5, Active.Stats.SP);
    }

    [Fact]
    public void BarrageHitsEveryTargetAroundTheCaster()
    {
        Start();
        BasicUnit raider = Unit("player2_Raider"), sapper = Unit("player2_Sapper");
        // Once the brawler moves to (11,5), the raider on (12,5) and the sapper on (11,6) both
        // stand beside it.
        sapper.ChangePosition(new Point(11, 6));
        raider.Stats.HP = 1;

        CursorTo(11, 5);
        Play("Accept", "click Skills_btn", "click Barrage (6 SP)", "Accept");

        // The one-HP raider dies and the sapper is hurt; Barrage takes 6 of the 20 SP. The dead
        // raider is skipped, so the streamer acts next, then the broadcaster.
        Assert.True(raider == null);
        Assert.True(sapper.Stats.HP < sapper.InitialStats.HP);
        Assert.Equal(20 - 6, Unit("player1_Brawler").Stats.SP);
        Assert.Equal("player1_Streamer", Active.name);
        Play("EndTurn");
        Assert.Equal("player2_Broadcaster", Active.name);
    }

    [Fact]
    public void ChargeRunsToTheFirstTargetAndPushesIt()
    {
        Start();
        BasicUnit brawler = Active, raider = Unit("player2_Raider");

        CursorTo(8, 5);
        // From (8,5), MoveRight aims the charge east at the raider on (12,5).
        Play("Accept", "click Skills_btn", "click Charge (5 SP)", "MoveRight", "Accept");

        // The brawler stops on (11,5), the tile before the raider, and the raider is pushed one
        // tile on, to (13,5).
        Assert.Equal(new Vector3(11, 5, 0), brawler.transform.position);
        Assert.Equal(new Point(13, 5), raider.position);
        Assert.True(raider.Stats.HP < raider.InitialStats.HP);
        Assert.Equal("player2_Raider", Active.name);
    }

    [Fact]
    public void ChargeIsRefusedWhenTheWayIsBlocked()
    {
        Start();
        // The tank on (8,5) stands between the brawler on (7,5) and the raider on (10,5), so the
        // charge is refused and the brawler keeps its place and its turn.
        Unit("player1_Tank").ChangePosition(new Point(8, 5));
        Unit("player2_Raider").ChangePosition(new Point(10, 5));

        Play("Accept", "click Skills_btn", "click Charge (5 SP)", "MoveRight", "Accept");

        Assert.Contains("Can't reach the target!", LogLines);
        Assert.Equal(new Point(7, 5), Active.position);
        Assert.Equal("player1_Brawler", Active.name);
    }

    [Fact]
    public void CannonFiresALaserThatWeakensAlongTheLine()
    {
        Start();
        // Six ended turns reach the tank; the raider and the sapper are then placed side by side
        // on row 5.
        EndTurnsUntil("player1_Tank");
        BasicUnit raider = Unit("player2_Raider"), sapper = Unit("player2_Sapper");
        raider.ChangePosition(new Point(5, 5));
        sapper.ChangePosition(new Point(6, 5));

        // MoveRight aims the cannon; its line is six tiles.
        Play("Accept", "click Skills_btn", "click Cannon (8 SP)", "MoveRight");
        Assert.Equal(6, GameObject.Find("SkillTiles").transform.childCount);
        Play("Accept");

        int first = raider.InitialStats.HP - raider.Stats.HP, second = sapper.InitialStats.HP - sapper.Stats.HP;
        // Both are hit and the sapper, behind the raider on the line, loses less HP; on failure
        // the message shows both losses.
        Assert.True(first > 0 && second > 0 && second < first, first + " " + second);
    }

    [Fact]
    public void GrenadeIsAimedWithinReachAndHitsAStarOfThree()
    {
        Start();
        EndTurnsUntil("player1_Grenadier");
        BasicUnit raider = Unit("player2_Raider"), sapper = Unit("player2_Sapper"), broadcaster = Unit("player2_Broadcaster");
        raider.ChangePosition(new Point(6, 5));
        sapper.ChangePosition(new Point(5, 6));
        broadcaster.ChangePosition(new Point(4, 5));
        // The broadcaster's tile gets 100 evasion.
        Game.Level.TerrainInfo[4, 5].evasionRate = 100;

        Play("Accept", "click Skills_btn", "click Grenade (6 SP)", "Cancel");
        // Cancel while aiming the grenade removes its reach tiles; choosing it again makes one
        // reach group of 13 tiles.
        Assert.Empty(GameObject.FindGameObjectsWithTag("ReachAreaTileGroup"));
        Play("click Skills_btn", "click Grenade (6 SP)");
        Assert.Single(GameObject.FindGameObjectsWithTag("ReachAreaTileGroup"));
        Assert.Equal(13, GameObject.Find("ReachTiles").transform.childCount);
        // Four MoveUp bring the aim to (5,5). A star of three there covers (5,5) and its four
        // neighbours, so the raider on (6,5) and the sapper on (5,6) are hit, while the
        // broadcaster on (4,5), also covered, takes no damage.
        Play("MoveUp", "MoveUp", "MoveUp", "MoveUp");
        Assert.Equal(new Point(5, 5), CursorAt);
        Play("Accept");

        Assert.True(raider.Stats.HP < raider.InitialStats.HP);
        Assert.True(sapper.Stats.HP < sapper.InitialStats.HP);
        Assert.Equal(broadcaster.InitialStats.HP, broadcaster.Stats.HP);
    }

    [Fact]
    public void WarstreamGathersUnitsScoresEachTurnAndEndsOnAMove()
    {
        Start();
        EndTurnsUntil("player1_Streamer");
        var streamer = (WarstreamerUnit)Active;
        BasicUnit brawler = Unit("player1_Brawler");

        // 7 SP is one short of Warstream's 8, so it is refused and no warstream starts.
        streamer.Stats.SP = 7;
        Play("Accept", "click Skills_btn", "click Warstream (8 SP)", "Accept");
        Assert.Contains(" And unit doesn't have the required skill points!", LogLines);
        Assert.True(streamer.Warstream == null);
        streamer.Stats.SP = streamer.InitialStats.SP;
        // With full SP, Accept starts the warstream; the brawler becomes a target and lists the
        // streamer in StreamedBy.
        Play("Accept");
        Assert.NotNull(streamer.Warstream);
        Assert.Contains(streamer, brawler.StreamedBy);
        Assert.Contains(brawler, streamer.Warstream.Targets);

        BasicUnit raider = Unit("player2_Raider");
        raider.ChangePosition(new Point(9, 6));
        EndTurnsUntil("player1_Brawler");
        // Moving the brawler from (7,5) to (8,5) takes it out of the warstream on both sides.
        CursorTo(8, 5);
        Play("Accept");
        Assert.DoesNotContain(streamer, brawler.StreamedBy);
        Assert.DoesNotContain(brawler, streamer.Warstream.Targets);
        Play("EndTurn");
        // On its own turn the raider, an enemy, walks from (9,6) to (7,6) and is taken into the
        // stream.
        CursorTo(7, 6);
        Play("Accept");
        Assert.Contains(streamer, raider.StreamedBy);
        Assert.Contains(raider, streamer.Warstream.Targets);

        // Ending the raider's turn scores the stream: Length is 1 and player 1 has propaganda
        // points.
        Play("EndTurn");
        Assert.Equal(1, streamer.Warstream.Length);
        Assert.True(Score.Score.PlayerScores[0].PropagandaPoints > 0);
        HudManager.Instance.ShowPropagandaIncrease(5, streamer.transform.position, PlayerType.player1);
        var risingText = (AscendingTextEffect)Object.FindObjectOfType(typeof(AscendingTextEffect));
        // Reads Graphic's private alpha field by reflection; a freshly shown rising text is fully
        // opaque.
        Assert.Equal(1f, typeof(Graphic).GetField("alpha", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(risingText.Text));

        // The streamer's own move ends its warstream and removes the warstream tiles.
        CursorTo(5, 8);
        Play("Accept");
        Assert.True(streamer.Warstream == null);
        Assert.Empty(GameObject.FindGameObjectsWithTag("WarstreamTileGroup"));
    }

    [Fact]
    public void KillingAWarstreamerScoresForTheOtherSide()
    {
        Start();
        var broadcaster = (WarstreamerUnit)Unit("player2_Broadcaster");
        broadcaster.ChangePosition(new Point(8, 5));
        broadcaster.Stats.HP = 1;

        Play("Attack");
        // The broadcaster on (8,5) is beside the brawler on (7,5); the kill adds warfare points to
        // PlayerScores[0] and propaganda points to PlayerScores[1].
        CursorTo(8, 5);
        Play("Accept");

        Assert.True(broadcaster == null);
        Assert.Equal(10f * 12, Score.Score.PlayerScores[0].WarfarePoints);
        Assert.Equal(250f, Score.Score.PlayerScores[1].PropagandaPoints);
    }

    [Fact]
    public void PropagandaSkillsPutTheirEffectOnTheFirstTarget()
    {
        Start();
        EndTurnsUntil("player1_Streamer");
        var streamer = (WarstreamerUnit)Active;
        BasicUnit brawler = Unit("player1_Brawler");
        Unit("player2_Broadcaster").ChangePosition(new Point(6, 8));

        // The moves steer the aim onto the brawler; the effect lasts 5 turns and drops by one by
        // the brawler's next turn.
        Play("Accept", "click Skills_btn", "click Martyrdom (5 SP)", "MoveRight", "MoveRight", "MoveDown", "MoveDown", "Accept");
        Assert.Contains("Applied Propaganda Effect Martyrdom for 5 turns!", LogLines);
        Assert.Equal(5, brawler.Attributes.WarstreamingEffects["Martyrdom"]);

        EndTurnsUntil("player1_Brawler");
        Assert.Equal(4, brawler.Attributes.WarstreamingEffects["Martyrdom"]);

        EndTurnsUntil("player1_Streamer");
        Play("Accept", "click Skills_btn", "click Sniffing (2 SP)", "MoveRight", "MoveUp", "Accept");
        Assert.Contains("Target's warstream has nothing. Ridiculous.", LogLines);

        EndTurnsUntil("player1_Streamer");
        Play("Accept", "click Skills_btn", "click Stream Piracy (6 SP)", "MoveRight", "MoveUp", "Accept");
        Assert.Contains("Applied Propaganda Effect StreamPiracy for 3 turns!", LogLines);

        EndTurnsUntil("player1_Streamer");
        Play("Accept", "click Skills_btn", "click Character Focus (4 SP)", "MoveRight", "MoveRight", "MoveDown", "MoveDown", "Accept");
        Assert.Contains("Applied Propaganda Effect CharacterFocus for 4 turns!", LogLines);
        // With CharacterFocus on the brawler, its warfare modifier comes to 4.2, checked to three
        // decimals.
        Assert.Equal(4f + 0.2f, Score.GetWarfareModifiersFromUnitEffects(brawler.Attributes.GetPropagandaEffects()), 3);

        EndTurnsUntil("player2_Broadcaster");
        // The broadcaster starts its own warstream; the same Sniffing aim as before now finds the
        // streamer among its targets and logs two units, one of them an enemy.
        Play("Accept", "click Skills_btn", "click Warstream (8 SP)", "Accept");
        EndTurnsUntil("player1_Streamer");
        Play("Accept", "click Skills_btn", "click Sniffing (2 SP)", "MoveRight", "MoveUp", "Accept");
        Assert.Contains(streamer, ((WarstreamerUnit)Unit("player2_Broadcaster")).Warstream.Targets);
        Assert.Contains(LogLines, l => l.StartsWith("Target's warstream has 2 units. There are 1 enemy units"));
    }
}

public class FlowJobTests : Battle
{
    static Transform Overlay { get { return GameObject.Find("BattleOverlayCanvas").transform; } }

    [Fact]
    public void EndTurnPassesByRoundsRecoveringSpAndCountingDownBuffs()
    {
        Start();
        BasicUnit brawler = Active;
        Text newRound = HudManager.Instance.NewRoundText;

        // Ending the turn from the actions menu passes to the raider; six more reach the
        // juggernaut, the last of the round.
        Play("Accept", "click EndTurn_btn");
        Assert.Equal("player2_Raider", Active.name);
        Play("EndTurn", "EndTurn", "EndTurn", "EndTurn", "EndTurn", "EndTurn");
        Assert.Equal("player2_Juggernaut", Active.name);
        brawler.Attributes.ApplyBuff("speed", 2f, 2);
        brawler.Stats.SP = 5;
        // Ending the juggernaut's turn starts round 1 with the brawler: SP 5 becomes 12, so 7 come
        // back, and the speed buff of 2 for 2 turns counts down to 1, doubling speed 9 to 18.
        Play("EndTurn");

        Assert.Same(brawler, Active);
        Assert.Equal(1, Game.GetComponent<TurnController>().RoundCounter);
        // The new-round banner is already hidden again and back at x = -550.
        Assert.False(newRound.gameObject.activeSelf);
        Assert.Equal(-550f, newRound.GetComponent<RectTransform>().anchoredPosition.x, 0);
        Assert.Equal(12, brawler.Stats.SP);
        Assert.Equal("12/20", brawler.transform.parent.Find("SkillPointsMeter/Text").GetComponent<Text>().text);
        Assert.Equal(1f, brawler.Attributes.AppliedBuffs["speed"][1]);
        Assert.Equal(18, brawler.Stats.speed);
    }

    [Fact]
    public void ActionOrderBadgesAndHealthBarsToggle()
    {
        Start();
        GameObject badge = Unit("player2_Raider").TurnOrderObject;
        GameObject healthBar = Unit("player2_Raider").transform.parent.Find("HealthBar").gameObject;

        // Badges start shown and the first toggle hides them; the raider's badge reads 1, first to
        // act after the brawler.
        Play("ToggleShowActionOrder");
        Assert.False(badge.activeSelf);
        Assert.Equal("1", badge.transform.Find("Text").GetComponent<Text>().text);
        Play("ToggleShowActionOrder");
        Assert.True(badge.activeSelf);

        HudManager.Instance.ToggleHealthBarsVisibility();
        Assert.False(healthBar.activeSelf);
        HudManager.Instance.ToggleHealthBarsVisibility();
        Assert.True(healthBar.activeSelf);
    }

    [Fact]
    public void TileInfoReportsTerrainObjectUnitAndObstacles()
    {
        Start();

        // Reports three tiles, the brawler's (7,5), the chest on (8,8) and the obstacle on (7,3),
        // matched against the whole log.
        Play("GetTileInfo");
        CursorTo(8, 8);
        Play("GetTileInfo");
        CursorTo(7, 3);
        Play("GetTileInfo");

        string log = Log.ToString();
        Assert.Contains("Inspecting tile[7,5]: ", log);
        Assert.Contains("Type => road with evasion rate 0% and distance cost 1", log);
        Assert.Contains("Has unit => player1_Brawler of type Brawler", log);
        Assert.Contains("Unit attributes => HP: 30 SP: 20 Mov: 4 Att: 6 Def: 3 Speed: 9", log);
        Assert.Contains("Has object => Chest of type readable", log);
        Assert.Contains("Type => obstacle with evasion rate 0% and distance cost 9999", log);
        Assert.Contains("This is some kind of obstacle.", log);
    }

    [Fact]
    public void PauseStopsGameTimeAndShowsTheOverlay()
    {
        Start();
        GameObject overlay = Overlay.Find("PauseOverlay").gameObject;

        // While paused, timeScale is 0 and EndTurn is ignored, so the brawler keeps its turn.
        Play("TogglePause", "EndTurn");

        Assert.Equal(0f, Time.timeScale);
        Assert.True(overlay.activeSelf);
        Assert.Equal("player1_Brawler", Active.name);
        Play("TogglePause");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(overlay.activeSelf);
    }

    [Fact]
    public void QuitMenuOpensClosesAndAsksBeforeQuitting()
    {
        Start();
        Transform menu = Overlay.Find("IngameMenu");
        bool quit = false;
        System.Action onQuit = () => quit = true;
        // A handler on the static quitting event records the quit; it is removed before the assert
        // so it does not carry into other tests.
        Application.quitting += onQuit;

        // The open menu blocks EndTurn; OpenMenu again closes it.
        Play("OpenMenu", "EndTurn");
        Assert.True(menu.gameObject.activeSelf);
        Assert.Equal("player1_Brawler", Active.name);
        Play("OpenMenu");
        Assert.False(menu.gameObject.activeSelf);

        Play("OpenMenu", "click Quit to main menu");
        Transform mainMenuPanel = menu.Find("ConfirmationPanels/ConfirmQuitToMainMenu");
        Assert.True(mainMenuPanel.gameObject.activeSelf);
        Assert.Equal("Are you sure?", mainMenuPanel.Find("Question").GetComponent<Text>().text);
        // No closes the whole in-game menu, not just the panel.
        Play("click No");
        Assert.False(menu.gameObject.activeSelf);
        // Yes asks for the MainMenu scene, which was never registered, so the scene manager only
        // logs its error.
        Play("OpenMenu", "click Quit to main menu", "click Yes");
        Assert.Contains(LogLines, l => l.Contains("Scene 'MainMenu' couldn't be loaded"));

        Play("click No", "OpenMenu", "click QuitToDesktop_btn");
        Assert.True(menu.Find("ConfirmationPanels/ConfirmQuitToDesktop").gameObject.activeSelf);
        // Quitting to desktop calls Application.Quit, which raises quitting.
        Play("click Yes");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void CameraScrollsInsideTheMapAndGlidesToTheActiveUnit()
    {
        Start();
        Transform camera = Camera.main.transform;
        float x = camera.position.x;

        Play("MoveCameraHorizontal 1");
        // One scroll step moves the camera 0.175; the pointer 5 px from the right edge of the
        // 1920-px screen scrolls it a further 0.1.
        Assert.Equal(x + 0.175f, camera.position.x, 3);
        Play("mouse 1915 540");
        Assert.Equal(x + 0.275f, camera.position.x, 3);
        // Thirty steps left and down stop at the map's edge, within one step of x 8 and y 4.5.
        for (int i = 0; i < 30; i++) Play("MoveCameraHorizontal -1", "MoveCameraVertical -1");
        Assert.InRange(camera.position.x, 8f, 8.175f);
        Assert.InRange(camera.position.y, 4.5f, 4.675f);

        Play("EndTurn");
        // After a turn ends, the camera sits over the active unit at z -1.
        Assert.Equal(new Vector3(Active.position.x, Active.position.y, -1), camera.position);

        var fitted = new GameObject("FittedCamera");
        fitted.AddComponent<Camera>();
        fitted.AddComponent<OrthoAdjust>();
        Play("wait 0.1");
        // A new camera with OrthoAdjust fits the 20 × 12 level: size 6 spans its 12 rows and it
        // centres at (10,6). The width shown, 2 × 6 × 1920/1080 ≈ 21.3, covers the 20 columns.
        Assert.Equal(6f, fitted.GetComponent<Camera>().orthographicSize);
        Assert.Equal(new Vector3(10, 6, -1), fitted.transform.position);
    }

    [Fact]
    public void ComputerPlayerAttacksInRangeOrWalksTowardsAnEnemy()
    {
        // With aiPlayer set, player 2's units play their turns on their own.
        Start(aiPlayer: true);
        BasicUnit brawler = Active, raider = Unit("player2_Raider");

        Play("EndTurn");
        Assert.Contains("AI turn!", LogLines);
        Assert.Contains(LogLines, l => l.StartsWith("Locking target: player1_Brawler"));
        Assert.Contains("Wham! That's P2 playing. Your turn.", LogLines);
        // The raider locks onto the brawler, ends on x 8, attacks and hands the turn to player 1's
        // streamer.
        Assert.Equal(8, raider.position.x);
        Assert.Equal("player1_Streamer", Active.name);

        // Three ended player-1 turns bring back the brawler, as the computer plays the player-2
        // turns in between.
        Play("EndTurn", "EndTurn", "EndTurn");
        Assert.Same(brawler, Active);
        Play("Attack", "Cancel", "Cancel");
        CursorTo(raider.position.x + 1, raider.position.y);
        Play("Accept", "click EndTurn_btn");
        Assert.True(brawler.Stats.HP < brawler.InitialStats.HP);
    }

    [Fact]
    public void ComputerPlayerMovesAtRandomWhenNoEnemyCanBeReached()
    {
        Start(aiPlayer: true);
        // The raider gets the sapper and the juggernaut on the tiles above and below it; with no
        // path to an enemy it moves at random and ends on (11,8).
        Unit("player2_Raider").ChangePosition(new Point(11, 8));
        Unit("player2_Sapper").ChangePosition(new Point(11, 9));
        Unit("player2_Juggernaut").ChangePosition(new Point(11, 7));

        Play("EndTurn");

        Assert.Contains("Argggh! Couldn´t find a path dude :/. Moving randomly.", LogLines);
        Assert.Equal(new Point(11, 8), Unit("player2_Raider").position);
        Assert.Equal("player1_Streamer", Active.name);
    }

    [Fact]
    public void ScoreHistoryRatiosAndAPropagandaVictoryRestartTheBattle()
    {
        Start();
        var score = Game.GetComponent<Dorrilix.Score.ScoreController>();
        // Two ended turns reach the streamer, which starts a warstream before seven more turns
        // pass.
        Play("EndTurn", "EndTurn");
        Play("Accept", "click Skills_btn", "click Warstream (8 SP)", "Accept");
        for (int turn = 0; turn < 7; turn++) Play("EndTurn");

        // One score history entry per turn so far.
        Assert.Equal(Game.GetComponent<TurnController>().TurnCounter, score.ScoreHistory.Count);
        Assert.Equal(0.6f, Overlay.Find("Score/PropagandaScoreBar/Bar").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(0.5f, Overlay.Find("Score/WarfareScoreBar/Bar").GetComponent<Image>().fillAmount, 3);
        Assert.StartsWith("P1 Score: ", Overlay.Find("Score/Player1Score/Score").GetComponent<Text>().text);
        Assert.NotEqual("P1 Score: 0", Overlay.Find("Score/Player1Score/Score").GetComponent<Text>().text);

        // Up to eight more turns, stopping once a victory is logged.
        for (int turn = 0; turn < 8 && !Log.ToString().Contains("won!!!"); turn++) Play("EndTurn");

        string log = Log.ToString();
        Assert.Contains("P1 is close to a Propaganda Victory!!!", log);
        Assert.Contains("player1 won!!! Congratulations on their Propaganda Score victory.", log);
        // The countdown is written a line at a time, so the expected text uses the platform's line
        // breaks.
        Assert.Contains("Restarting battle in...\n3\n2\n1\n".Replace("\n", System.Environment.NewLine), log);
        // A second Battle Starts!! and a turn counter of 1 show that the battle restarted.
        Assert.Equal(2, LogLines.Count(l => l == "Battle Starts!!"));
        Assert.Equal(1, Game.GetComponent<TurnController>().TurnCounter);
    }

    [Fact]
    public void LastUnitKilledWinsByDomination()
    {
        Start();
        foreach (string name in new[] { "player2_Broadcaster", "player2_Sapper", "player2_Juggernaut" })
        {
            // Three player-2 units are taken out of the turn order, leaving the raider as that
            // side's last.
            Game.TurnController.RemoveUnit(GameObject.Find(name));
        }
        BasicUnit raider = Unit("player2_Raider");
        raider.ChangePosition(new Point(8, 5));
        raider.Stats.HP = 1;
        // Five ratio entries of 0.9 and 0.5 are planted; the asserts below check that the kill
        // still ends in a single victory line, for domination.
        Game.GetComponent<Dorrilix.Score.ScoreController>().WeightedRatioHistory = new System.Collections.Generic.Queue<float[]>(Enumerable.Repeat(new[] { 0.9f, 0.5f }, 5));

        Play("Attack");
        CursorTo(8, 5);
        Play("Accept");

        Assert.Contains("player1 won!!! Congratulations on their Domination victory.", LogLines);
        Assert.Single(LogLines, l => l.Contains("won!!!"));
        Assert.Equal(2, LogLines.Count(l => l == "Battle Starts!!"));
    }
}

public class ViewJobTests : Battle
{
    [Fact]
    public void IsometricCursorFollowsThePointerAndAStaggeredMapGetsItsOffset()
    {
        Start(isometric: true);

        // In isometric mode the controller uses an IsometricCursor, yet the tile under the pointer
        // is still the floor of the camera's world point.
        Assert.Equal("IsometricCursor", HudManager.Instance.CursorController.Cursor.GetType().Name);
        Play("mouse 300 700");
        Vector3 pointed = Camera.main.ScreenToWorldPoint(new Vector3(300, 700, 0));
        Assert.Equal(new Point(Mathf.FloorToInt(pointed.x), Mathf.FloorToInt(pointed.y)), CursorAt);

        var staggered = new GameObject("Staggered").AddComponent<Tiled2Unity.TiledMap>();
        staggered.Orientation = Tiled2Unity.TiledMap.MapOrientation.Staggered;
        staggered.StaggerIndex = Tiled2Unity.TiledMap.StaggerIndexEnum.StaggerOdd;
        staggered.TileWidth = 64;
        staggered.TileHeight = 32;
        // Projection's private static fields are saved and put back in finally, so the staggered
        // map set here does not leak into later tests.
        var fields = typeof(Projection).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        object[] saved = fields.Select(f => f.GetValue(null)).ToArray();
        try
        {
            Projection.SetTiledLevel(staggered);
            Projection.SetTiledLevel(staggered);
            // SetTiledLevel runs twice with the same map, and the projection reports an offset
            // afterwards.
            Assert.True(Projection.HasOffset());
            Assert.Equal(new Vector2(2 + 1 + 1, 0.5f + 1), Projection.PointToStaggeredCoordinate(new Point(1, 1)));
        }
        finally
        {
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, saved[i]);
        }
    }

    [Fact]
    public void DebugTilesLabelEveryTileAndTheDebugCursorShowsItsPositions()
    {
        Start();
        var battle = Game.GetComponent<BattleController>();

        GameObject tiles = battle.InstantiateDebugTiles();
        Play("wait 0.1");
        // 240 tiles for the 20-wide level means 12 rows; each tile's name and label carry its x,y.
        Assert.Equal(240, tiles.transform.childCount);
        Transform tile = tiles.transform.Cast<Transform>().First(t => t.name == "_debugTile_[3, 2]");
        Assert.Equal("3,2", tile.Find("Text").GetComponent<TextMesh>().text);
        battle.DestroyDebugTiles();
        // Destruction shows only after a frame has run, hence the wait.
        Play("wait 0.1");
        Assert.Null(GameObject.Find("DebugTiles"));

        var cursor = GameObject.Find("Cursor").GetComponent<OrthogonalCursor>();
        cursor.EnableDebug = true;
        // InitialiseBaseCursor is called again so the debug flag, set after the battle started,
        // takes effect.
        cursor.InitialiseBaseCursor();
        Play("MoveUp");
        // After MoveUp from (7,5), the debug text shows grid (7,6), with the world position on a
        // second line.
        Assert.Equal("Grid: (X:7, Y:6)" + System.Environment.NewLine + "World: 0.00,0.00", cursor.transform.Find("DebugText").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void SceneLoaderLoadsUnloadsAndReloadsScenes()
    {
        // Arena is registered before Start and stays in the scene manager's static registry; its
        // builder makes one marker object.
        SceneManager.RegisterScene("Arena", () => new GameObject("ArenaMarker"));
        Start();
        SceneLoader loader = SceneLoader.Instance;

        loader.StartCoroutine(loader.LoadScene("Arena"));
        Play("wait 0.1");
        Assert.Contains("Finished loading scene: Arena", LogLines);
        Assert.NotNull(GameObject.Find("ArenaMarker"));
        // The loader's LoadScene adds Arena beside the battle, since GameManager is still there.
        Assert.NotNull(GameObject.Find("GameManager"));

        GameObject marker = GameObject.Find("ArenaMarker");
        loader.StartCoroutine(loader.ReloadSceneCoroutine());
        Play("wait 0.1");
        // Reload destroys the old marker and builds a new one.
        Assert.True(marker == null);
        Assert.NotNull(GameObject.Find("ArenaMarker"));

        loader.StartCoroutine(loader.UnloadScene("Arena"));
        Play("wait 0.1");
        Assert.Contains("Finished unloading scene: Arena", LogLines);
        Assert.Null(GameObject.Find("ArenaMarker"));

        // LoadSceneSync replaces everything: the marker is back, GameManager is gone and Arena is
        // the active scene.
        loader.LoadSceneSync("Arena");
        Assert.NotNull(GameObject.Find("ArenaMarker"));
        Assert.Null(GameObject.Find("GameManager"));
        Assert.Equal("Arena", SceneManager.GetActiveScene().name);
    }
}
