/*
 * Keeps the two players' propaganda and warfare points, changes them when units die or warstreams
 * run, and decides score victories. Awake creates the score, history queues and lazy CSV readers;
 * Start then names the players from the game manager's list. Each new turn, UpdateOnNewTurn stores
 * a copied snapshot, then a smoothed ratio pair built from the previous pair, and refreshes the
 * HUD. Victory checks read only the last VictoryOverThresholdTurns ratio pairs, and
 * GetScoreVictoryValues picks the winner from raw points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dorrilix.Areas;
using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;
using UnityEngine;

namespace Dorrilix.Score
{
    /// <summary>
    /// Each ratio pair in the history holds player 1's share: index 0 for propaganda and index 1
    /// for warfare.
    /// </summary>
    public class ScoreController : GameManagerComponent, IScoreController, ILoadHudManager
    {
        /// <summary>
        /// Matches a "p" or "P" followed by one digit anywhere in a name, so "P2" yields group 1 =
        /// "2", while "player2" does not match because no digit follows a "p".
        /// </summary>
        private string shortPlayerPattern = @"[pP](\d)";
        // regex pattern for matching strings of the form player1_Orangelep
        private string playerPattern = @"([a-zA-Z]+\d)_(\w*)";

        // hud manager used for updating score bar 
        protected IHudManager hudManager;

        // Used to adjust the rate of change of score ratio blending the propaganda and warfare ratios together
        public float MaxRatioChange;

        // Victory Condition: Used to determine the the threshold percentage that a score will lead to a victory declaration.
        [SerializeField, Range(0f, 100f)] public float VictoryThreshold;

        // Victory Condition: Used to determine the number of turns where the percentage has to be over the threshold.
        public int VictoryOverThresholdTurns;

        // Data paths
        private const string scoreDataCsvPath = "Data/ScoreData";
        private const string unitDataCsvPath = "Data/UnitData";

        // records of scores in Propaganda and Warfare Points
        public Queue<GameScore> ScoreHistory { get; set; }

        // records of how score was distributed among the two players. Used for visualisation. 
        public Queue<float[]> WeightedRatioHistory { get; set; }

        // current score in Propaganda and Warfare Points
        public GameScore Score { get; set; }
        /// <summary>
        /// Turns raw points into ratios that move at most MaxRatioChange per turn.
        /// </summary>
        public ScoreRatio RatioCalculator { get; set; }

        // Data collections
        private Lazy<List<Dictionary<string, object>>> textScoreData;
        /// <summary>
        /// Each CSV file is read on the first lookup that needs it and kept for later lookups.
        /// </summary>
        private Lazy<List<Dictionary<string, object>>> textUnitData;

        /// <summary>
        /// Found by object name in InitialiseStart and used only for the approach-to-victory
        /// messages.
        /// </summary>
        private GameLog GameLog;

        /// <summary>
        /// Last on an empty history throws InvalidOperationException, so this needs at least one
        /// finished turn.
        /// </summary>
        public float[] CurrentRatios
        {
            get { return GetRecentWeightedRatios().Last(); }
        }

        /// <summary>
        /// Runs before Start, so Score already exists when InitialiseStart replaces its two slots.
        /// </summary>
        private void Awake()
        {
            textScoreData = new Lazy<List<Dictionary<string, object>>>(() => CSVReader.Read(scoreDataCsvPath));
            textUnitData = new Lazy<List<Dictionary<string, object>>>(() => CSVReader.Read(unitDataCsvPath));

            Score = new GameScore();
            RatioCalculator = new ScoreRatio();

            ScoreHistory = new Queue<GameScore>();
            WeightedRatioHistory = new Queue<float[]>();
        }

        private void Start()
        {
            InitialiseStart();
        }

        /// <summary>
        /// Returns early when a manager is already set, which keeps one injected through
        /// LoadHudManager before Start.
        /// </summary>
        public void ReferenceHudManager()
        {
            if (hudManager != null) return;

            // Get the Hud Manager singleton
            GameObject hudManagerObject = GameObject.Find("HudManager");
            if (hudManagerObject && hudManagerObject.tag == "Singleton")
            {
                hudManager = Singleton<HudManager>.Instance;
            }
            else
            {
                hudManager = null;
                Debug.LogWarning("Couldn't reference Hud Manager.");
            }
        }

        /// <summary>
        /// Lets a caller supply the HUD manager directly instead of looking it up by name and tag.
        /// </summary>
        public void LoadHudManager(IHudManager manager)
        {
            hudManager = manager;
        }

        public override void InitialiseStart()
        {
            ReferenceGameManager();
            ReferenceHudManager();

            GameLog = GameObject.Find("GameLog").GetComponent<GameLog>();

            if (gameManager != null)
            {
                foreach (string player in gameManager.GetPlayers())
                {
                    // "P1" becomes denomination "player1" and number 1, while "player2" fails the
                    // match and takes the else branch below.
                    Match shortPlayerMatch = Regex.Match(player, shortPlayerPattern);

                    string playerDenomination = string.Empty;
                    int playerNumber;

                    // Parse list of player names to get player denominations and numbers. 
                    if (shortPlayerMatch.Success)
                    {
                        // build player denomination
                        playerDenomination = string.Format("player{0}", shortPlayerMatch.Groups[1].Value);
                        playerNumber = Int32.Parse(shortPlayerMatch.Groups[1].Value);
                    }
                    else
                    {
                        playerDenomination = player;
                        // The last character must be a digit: "player2" gives 2, and any other
                        // final character makes Int32.Parse throw FormatException.
                        playerNumber = Int32.Parse(playerDenomination.Substring(playerDenomination.Length - 1));
                    }

                    // init score value with denomination
                    int playerIndex = playerNumber - 1;
                    // Only numbers 1 and 2 are accepted; any other number throws, so at most two
                    // players can be named here.
                    Score.SetPlayerScoreByPlayerNumber(new PlayerScore(playerIndex, playerDenomination), playerNumber);
                }
            }
            else
            {
                // Without a game manager both scores keep index 0, a null name and zero points.
                Score = new GameScore();
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// AddScoreToHistory throws unless turnNumber is one more than the number of stored
        /// snapshots, so this must be called once per turn, starting at turn 1.
        /// </summary>
        public void UpdateOnNewTurn(int turnNumber)
        {
            AddScoreToHistory(turnNumber, Score);
            AddWeightedRatioToHistory(turnNumber, Score);
            hudManager.RefreshScore();
        }

        /// <summary>
        /// The killer side is found as the rival of the name's prefix: a unit named
        /// "player1_Orangelep" gives "player1", so player 2's score increases.
        /// </summary>
        public void UpdateScoreOnKillingUnit(BasicUnit killedUnit)
        {
            string enemyDenomination = Regex.Match(killedUnit.name, playerPattern).Groups[1].Value;
            int unitValue = GetUnitBaseValue(killedUnit.unitType);
            List<string> killedUnitEffects = killedUnit.GetComponent<UnitAttributes>().GetPropagandaEffects();
            float warfareModifier = GetWarfareModifiersFromUnitEffects(killedUnitEffects);

            PlayerScore enemyScore = Score.GetRivalScore(enemyDenomination);
            Tuple<float, float> scoreModifier = GetScoreModifierInfoById("KillUnit");

            // With a KillUnit row of (w, p), a base value of 5 and Martyrdom (modifier 4), warfare
            // points rise by w × 20 and propaganda points by p × 20.
            enemyScore.WarfarePoints += scoreModifier.Item1 * unitValue * warfareModifier;
            enemyScore.PropagandaPoints += scoreModifier.Item2 * unitValue * warfareModifier;
        }

        public void UpdateScoreOnOngoingWarstream(WarstreamerUnit warstreamer)
        {
            // A warstream of length 5 gives 1 + 5 / 10 = 1.5.
            float warstreamStandingTurnsModifier = 1f + warstreamer.Warstream.Length / 10f;

            // Hope that player types are always assigned in order
            int playerScoreIndex = (int) warstreamer.PlayerType;

            // scale up points for spreading propaganda
            const float basePropagandaScore = 20f;

            bool warstreamerHasStreamPiracy = warstreamer.GetComponent<UnitAttributes>().WarstreamingEffects.ContainsKey("StreamPiracy");

            // share of the propaganda score that is passed on to the rival if the warstreamer has picked the stream piracy effect
            float streamPiracyModifier = warstreamerHasStreamPiracy ? 0.33f : 0f;
            float streamPiracyPropagandaScore = 0f;

            foreach (BasicUnit unit in warstreamer.Warstream.Targets)
            {
                List<string> unitKnownEffects = unit.GetComponent<UnitAttributes>().GetPropagandaEffects();
                float warfareModifier = GetWarfareModifiersFromUnitEffects(unitKnownEffects);
                // Length 5, one target with CharacterFocus (1.2) and stream piracy: 1.5 × 20 × 1.2
                // × 0.67 = 24.12 goes to the owner, and 1.5 × 20 × 1.2 × 0.33 = 11.88 collects for
                // the rival.
                float propagandaScore = warstreamStandingTurnsModifier * basePropagandaScore * warfareModifier * (1f - streamPiracyModifier);
                // The PlayerType value is passed as a player number, and the lookup matches
                // PlayerIndex == value − 1.
                Score.GetScoreByPlayerNumber(playerScoreIndex).PropagandaPoints += propagandaScore;

                // Convert.ToInt32 rounds to the nearest integer, so 24.12 is shown as 24.
                hudManager.ShowPropagandaIncrease(Convert.ToInt32(propagandaScore), unit.transform.position, warstreamer.PlayerType);

                streamPiracyPropagandaScore += warstreamStandingTurnsModifier * basePropagandaScore * warfareModifier *
                                               streamPiracyModifier;
            }

            if (warstreamerHasStreamPiracy) 
            {
                PlayerType opponentType = warstreamer.PlayerType == PlayerType.player1 ? PlayerType.player2 : PlayerType.player1;
                // Returns the first score whose PlayerIndex differs from the number's index, which
                // with two players is the other player.
                Score.GetRivalScore(playerScoreIndex).PropagandaPoints += streamPiracyPropagandaScore;
                hudManager.ShowPropagandaIncrease(Convert.ToInt32(streamPiracyPropagandaScore), warstreamer.transform.position, opponentType);
            }
        }

        /// <summary>
        /// The lookups below need PlayerName values equal to the PlayerType names, such as
        /// "player1"; otherwise they return null and reading PropagandaPoints throws.
        /// </summary>
        public void UpdateScoreOnMurderingWarstreamer(WarstreamerUnit warstreamer, bool selfInflicted = false)
        {
            string murdererDenomination = warstreamer.PlayerType.ToString();

            string enemyDenomination;
            string allyDenomination;

            // in the case the warstreamer killed himself by default. Every other cases would be a murder from his enemy
            if (selfInflicted) {
                enemyDenomination = warstreamer.PlayerType.ToString();
                allyDenomination = warstreamer.PlayerType == PlayerType.player1 ? PlayerType.player2.ToString() : PlayerType.player1.ToString();
            } else {
                // When not self-inflicted, the warstreamer's own side is the ally that receives
                // the bonus.
                enemyDenomination = warstreamer.PlayerType == PlayerType.player1 ? PlayerType.player2.ToString() : PlayerType.player1.ToString();
                allyDenomination = warstreamer.PlayerType.ToString();
            }

            List<string> warstreamerEffects = warstreamer.GetComponent<UnitAttributes>().GetPropagandaEffects();
            float warfareModifier = GetWarfareModifiersFromUnitEffects(warstreamerEffects);

            // score scaled by the warstreamer's unit effects
            float murdererScore = Score.GetScoreByPlayerDenomination(murdererDenomination).PropagandaPoints * warfareModifier;

            // flat bonus used when it is higher than both scores
            const float propagandaMinigameScoreBonus = 250f;

            float enemyScore = Score.GetScoreByPlayerDenomination(enemyDenomination).PropagandaPoints;
            float[] enemyScoreInfo = { murdererScore, enemyScore, propagandaMinigameScoreBonus };

            // apply the highest value as a bonus to the ally
            float enemyScoreBonus = enemyScoreInfo.Max();
            // Player 1's warstreamer with 100 propaganda points, modifier 1, and player 2 at 300
            // gives max(100, 300, 250) = 300 added to player 1.
            Score.GetScoreByPlayerDenomination(allyDenomination).PropagandaPoints += enemyScoreBonus;
        }

        /// <summary>
        /// Scans every row in file order; the unboxing cast needs the "Basic value" cell to hold an
        /// int, and an unknown unit type throws.
        /// </summary>
        public int GetUnitBaseValue(UnitType unitType)
        {
            List<Dictionary<string, object>> data = textUnitData.Value;

            string unitDenomination = unitType.ToString();
            for (int i = 0; i < data.Count; i++)
            {
                if ((string)data[i]["Name"] == unitDenomination)
                {
                    return (int)data[i]["Basic value"];
                }
            }

            throw new Exception("Couldn't find unit value");
        }
        /// <summary>
        /// Item1 is the warfare change and Item2 the propaganda change; parsing goes through
        /// ToString so either a string or a number cell works.
        /// </summary>
        public Tuple<float, float> GetScoreModifierInfoById(string modifierId)
        {
            List<Dictionary<string, object>> data = textScoreData.Value;
            for (int i = 0; i < data.Count; i++)
            {
                if ((string) data[i]["ID"] == modifierId)
                {
                    return new Tuple<float, float>(float.Parse(data[i]["Warfare Score Change"].ToString()),
                                                   float.Parse(data[i]["Propaganda Score Change"].ToString()));
                }
            }

            throw new Exception("Couldn't deserialise score modifier");
        }
        // Returns a scale multiplier of Propaganda points based on the unit an individual was standing on in case of certain unit effects
        public float GetWarfareModifiersFromUnitEffects(List<string> effects)
        {
            // Effects add together: a unit with both Martyrdom and CharacterFocus gives 1 + 3 +
            // 0.2 = 4.2.
            float flatModifier = 1f;

            if (effects.Contains("Martyrdom"))
            {
                flatModifier += 3f;
            }
            if (effects.Contains("CharacterFocus"))
            {
                flatModifier += .2f;
            }

            return flatModifier;
        }

        /// <summary>
        /// For turn 1 the queue must be empty, for turn 2 it must hold one snapshot, and so on;
        /// snapshots are never removed here.
        /// </summary>
        public void AddScoreToHistory(int turnNumber, GameScore currentScore)
        {
            if (turnNumber != ScoreHistory.Count + 1)
            {
                throw new Exception("Turn count does not match with score history.");
            }

            // New PlayerScore objects are built, so later changes to Score do not change the
            // stored snapshot.
            ScoreHistory.Enqueue(
                new GameScore(
                    new PlayerScore(
                        currentScore.PlayerScores[0].PlayerIndex,
                        currentScore.PlayerScores[0].PlayerName,
                        currentScore.PlayerScores[0].PropagandaPoints,
                        currentScore.PlayerScores[0].WarfarePoints
                    ),
                    new PlayerScore(
                        currentScore.PlayerScores[1].PlayerIndex,
                        currentScore.PlayerScores[1].PlayerName,
                        currentScore.PlayerScores[1].PropagandaPoints,
                        currentScore.PlayerScores[1].WarfarePoints
                    )
                )
            );
        }

        /// <summary>
        /// The previous pair is read before any dequeue, so even with a window of one the last
        /// ratio is still available to smooth from.
        /// </summary>
        public void AddWeightedRatioToHistory(int turnNumber, GameScore currentScore)
        {
            // The initial previous ratio is 0.5 0.5 if this is the start of the game.
            float[] previousScoreRatio =
                turnNumber == 1 ? new[] { 0.5f, 0.5f } : GetRecentWeightedRatios().Last();

            // Keeps the queue at most VictoryOverThresholdTurns long by dropping the oldest pair.
            if (WeightedRatioHistory.Count >= VictoryOverThresholdTurns)
            {
                WeightedRatioHistory.Dequeue();
            }

            WeightedRatioHistory.Enqueue(new[] {
				RatioCalculator.CalculateScoreRatio(MaxRatioChange, previousScoreRatio, currentScore, ScoreType.Propaganda),
                RatioCalculator.CalculateScoreRatio(MaxRatioChange, previousScoreRatio, currentScore, ScoreType.Warfare)
            });
        }

        // Used to check if either player has satisfied the victory conditions
        public bool AnyPlayerOverScoreAndTurnThreshold()
        {
            // No victory is possible until a full window of ratio pairs exists.
            if (WeightedRatioHistory.Count < VictoryOverThresholdTurns)
            {
                return false;
            }

            List<float[]> recentWeightedRatios = GetRecentWeightedRatios();

            // A win is reported as soon as either the propaganda or the warfare ratio holds past
            // the threshold for the whole window.
            if (IsPropagandaVictory(recentWeightedRatios) || IsWarfareVictory(recentWeightedRatios))
            {
                return true;
            }

            // Warnings are logged only when neither victory holds.
            CheckAnyPlayerApproachingVictoryCondition(recentWeightedRatios);

            return false;
        }

        /// <summary>
        /// Propaganda is checked first, so when both victories hold the result is "Propaganda"; the
        /// winner is chosen by raw points, and equal points go to the second player.
        /// </summary>
        public Tuple<String, String> GetScoreVictoryValues()
        {
            List<float[]> recentWeightedRatios = GetRecentWeightedRatios();
            string winVariant;
            string winningPlayer = "test";
            PlayerScore player1Score = Score.GetScoreByPlayerIndex(0);
            PlayerScore player2Score = Score.GetScoreByPlayerIndex(1);

            if (IsPropagandaVictory(recentWeightedRatios))
            {
                winVariant = "Propaganda";

                float player1Propaganda = Score.PlayerScores[0].PropagandaPoints;
                float player2Propaganda = Score.PlayerScores[1].PropagandaPoints;

                winningPlayer = player1Propaganda > player2Propaganda ? player1Score.PlayerName : player2Score.PlayerName;
            }
            else
            {
                winVariant = "Warfare";

                float player1Warfare = Score.PlayerScores[0].WarfarePoints;
                float player2Warfare = Score.PlayerScores[1].WarfarePoints;
                
                winningPlayer = player1Warfare > player2Warfare ? player1Score.PlayerName : player2Score.PlayerName;
            }

            return new Tuple<string, string>(winningPlayer, winVariant);
        }

        private List<GameScore> GetRecentScores()
        {
            if (ScoreHistory.Count < VictoryOverThresholdTurns)
            {
                return null;
            }

            // With 7 snapshots and a window of 5 this skips 2 and keeps the latest 5.
            return ScoreHistory.Skip(Math.Max(0, ScoreHistory.Count() - VictoryOverThresholdTurns)).ToList();
        }

        private List<float[]> GetRecentWeightedRatios()
        {
            // The capped queue normally holds at most a window of pairs, so this usually skips
            // nothing.
            return WeightedRatioHistory.Skip(Math.Max(0, WeightedRatioHistory.Count() - VictoryOverThresholdTurns)).ToList();
        }

        private bool IsPropagandaVictory(List<float[]> recentWeightedRatios)
        {
            // With VictoryThreshold 70, every ratio above 0.70 means player 1 leads, and every
            // ratio below 0.30 means player 2 leads; exactly 70 does not count.
            return recentWeightedRatios.All(s => s[0] * 100 > VictoryThreshold) || recentWeightedRatios.All(s => s[0] * 100 < 100 - VictoryThreshold);
        }

        private bool IsWarfareVictory(List<float[]> recentWeightedRatios)
        {
            return recentWeightedRatios.All(s => s[1] * 100 > VictoryThreshold ) || recentWeightedRatios.All(s => s[1] * 100 < 100 - VictoryThreshold );
        }

        // Logs to alert player which players are closing in on a victory condition
        public void CheckAnyPlayerApproachingVictoryCondition(List<float[]> recentWeightedRatios)
        {
            // A warning needs more than 3 entries, so at least 4 pairs in the window must pass the
            // threshold.
            int warningEntryCount = 3;

            // P1 is near a propaganda victory
            if (recentWeightedRatios.Where(s => s[0] * 100 > VictoryThreshold).Count() > warningEntryCount)
            {
                GameLog.LogEvent("P1 is close to a Propaganda Victory!!!");
            }

            // P2 is near a propaganda victory
            if (recentWeightedRatios.Where(s => s[0] * 100 < 100 - VictoryThreshold).Count() > warningEntryCount)
            {
                GameLog.LogEvent("P2 is close to a Propaganda Victory!!!");
            }

            // P1 is near a warfare victory
            if (recentWeightedRatios.Where(s => s[1] * 100 > VictoryThreshold).Count() > warningEntryCount)
            {
                GameLog.LogEvent("P1 is close to a Warfare Victory!!!");
            }

            // P2 is near a warfare victory
            if (recentWeightedRatios.Where(s => s[1] * 100 < 100 - VictoryThreshold).Count() > warningEntryCount)
            {
                GameLog.LogEvent("P2 is close to a Warfare Victory!!!");
            }
        }
	}

}
