namespace Dorrilix.Score
{
    /// <summary>
    /// Mutable point totals for one player; fields are changed in place by ScoreController.
    /// </summary>
    public class PlayerScore
    {
        // index between 0 and max player indexes. Note how to get the number from the index, player 1 has 0 index.
        public int PlayerIndex;
        // denomination of the player, typically will be playerN where N is PlayerIndex + 1
        public string PlayerName;

        public float PropagandaPoints;

        public float WarfarePoints;

        // init a default PlayerScore object
        public PlayerScore()
        {
        }

        // init PlayerScore object with playerIndex and playerName
        public PlayerScore(int playerIndex, string playerName)
        {
            PlayerIndex = playerIndex;
            PlayerName = playerName;
        }

        // init PlayerScore object
        public PlayerScore(int playerIndex, string playerName, float propagandaPoints, float warfarePoints)
        {
            this.PlayerIndex = playerIndex;
            this.PlayerName = playerName;

            this.PropagandaPoints = propagandaPoints;
            this.WarfarePoints = warfarePoints;
        }
    }
}
