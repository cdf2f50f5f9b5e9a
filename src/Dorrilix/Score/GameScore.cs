using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilix.Score
{
    /// <summary>
    /// Always holds exactly two player scores, first for player 1 and second for player 2.
    /// </summary>
    public class GameScore : IGameScore
    {
        // list of scores for each player
        public List<PlayerScore> PlayerScores { get; set; }

        // init player scores
        public GameScore()
        {
            this.PlayerScores = new List<PlayerScore>
            {
                new PlayerScore(),
                new PlayerScore()
            };
        }

        /// <summary>
        /// Uses only the first two entries of the list; a shorter list throws.
        /// </summary>
        public GameScore(List<PlayerScore> playerScores) : this(playerScores[0], playerScores[1]) { }
        public GameScore(PlayerScore p1Score, PlayerScore p2Score)
        {
            PlayerScores = new List<PlayerScore>();
            PlayerScores.Add(p1Score);
            PlayerScores.Add(p2Score);
        }

        // the max propaganda and warfare points that is distributable across both players
        public float MaxCombinedScore { get { return PlayerScores.Sum(v => v.PropagandaPoints + v.WarfarePoints); } }
        /// <summary>
        /// Sum over both players; GetRatio divides by these totals.
        /// </summary>
        public float MaxPropagandaScore { get { return PlayerScores.Sum(v => v.PropagandaPoints); } }
        public float MaxWarfareScore { get { return PlayerScores.Sum(v => v.WarfarePoints); } }

        // by number (1 indexed)
        public PlayerScore GetScoreByPlayerNumber(int playerNumber)
        {
            // Matches on the stored PlayerIndex, not list position; returns null when no score
            // matches.
            return PlayerScores.Where(s => s.PlayerIndex == playerNumber - 1).FirstOrDefault();
        }

        // by index (0 indexed)
        public PlayerScore GetScoreByPlayerIndex(int playerIndex)
        {
            return PlayerScores.Where(s => s.PlayerIndex == playerIndex).FirstOrDefault();
        }

        // by denomination (player1 or player2)
        public PlayerScore GetScoreByPlayerDenomination(string playerDenomination)
        {
            return PlayerScores.Where(s => s.PlayerName == playerDenomination).FirstOrDefault();
        }

        // returns the score that is not the score by player denomination
        public PlayerScore GetRivalScore(string playerDenomination)
        {
            // With two players this is the other player's score; returns the first non-matching
            // entry.
            return PlayerScores.Where(s => s.PlayerName != playerDenomination).FirstOrDefault();
        }

        // by player number (not index)
        public PlayerScore GetRivalScore(int playerNumber)
        {
            return PlayerScores.Where(s => s.PlayerIndex != playerNumber - 1).FirstOrDefault();
        }

        // set the player score by player number (not index)
        public void SetPlayerScoreByPlayerNumber(PlayerScore playerScore, int playerNumber)
        {
            if (playerNumber == 1) PlayerScores[0] = playerScore;
            else if (playerNumber == 2) PlayerScores[1] = playerScore;
            else throw new Exception("Unknown player number!");
        }

        // set the player score by player index (not number)
        public void SetPlayerScoreByPlayerIndex(PlayerScore playerScore, int playerIndex)
        {
            if (playerIndex == 0) PlayerScores[0] = playerScore;
            else if (playerIndex == 1) PlayerScores[1] = playerScore;
            else throw new Exception("Unknown player index!");
        }
    }
}
