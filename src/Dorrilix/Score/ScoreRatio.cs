using System;
using UnityEngine;

namespace Dorrilix.Score
{
    /// <summary>
    /// Computes player 1's share of a score kind, moved toward its target by at most a fixed step
    /// per turn.
    /// </summary>
    public class ScoreRatio : IScoreRatio
    {
        // Calculate the score ratios between 0 and 1
        public float CalculateScoreRatio(float maxRatioChange, float[] previousRatios, GameScore currentScore, ScoreType scoreType)
        {
            if (scoreType == ScoreType.Warfare)
            {
                // get unaltered ratio
                float unweightedRatio = GetRatio(currentScore.PlayerScores[0].WarfarePoints, currentScore.PlayerScores[1].WarfarePoints, currentScore.MaxWarfareScore);

                // calculate difference
                return CalculateDifference(maxRatioChange, previousRatios[1], unweightedRatio);
            }
            else if (scoreType == ScoreType.Propaganda)
            {
                // get unaltered ratio
                float unweightedRatio = GetRatio(currentScore.PlayerScores[0].PropagandaPoints, currentScore.PlayerScores[1].PropagandaPoints, currentScore.MaxPropagandaScore);

                // calculate difference
                return CalculateDifference(maxRatioChange, previousRatios[0], unweightedRatio);
            }
            else
            {
                throw new Exception("Score type is not recognised.");
            }
            
        }

        // only return the score ratio without calculating transition to last score ratio
        public float CalculateUnweightedScoreRatio(GameScore gameScore, ScoreType scoreType)
        {
            if (scoreType == ScoreType.Warfare)
            {
                return GetRatio(gameScore.PlayerScores[0].WarfarePoints, gameScore.PlayerScores[1].WarfarePoints, gameScore.MaxWarfareScore);
            }
            else if (scoreType == ScoreType.Propaganda)
            {
                return GetRatio(gameScore.PlayerScores[0].PropagandaPoints, gameScore.PlayerScores[1].PropagandaPoints, gameScore.MaxPropagandaScore);
            }
            else
            {
                throw new Exception("Score type is not recognised.");
            }
        }

        // returns a ratio between the two scores
        private float GetRatio(float p1Score, float p2Score, float maxScore)
        {
            // Halve the ratio if both players have a score of zero, this is just for visual purposes.
            if (p1Score == 0f && p2Score == 0f)
            {
                return 0.5f;
            }
            else if (p1Score == 0)
            {
                // Rounded to two decimals, e.g. 30 and 70 points give 0.3.
                return (float)Math.Round(1 - (p2Score / maxScore), 2);
            }
            else
            {
                return (float)Math.Round(p1Score / maxScore, 2);
            }
        }

        private float CalculateDifference(float maxRatioChange, float previousRatio, float unweightedRatio)
        {
            // calculate the difference between the unadjusted ratio and the previous ratio.
            float ratioDifference = unweightedRatio - previousRatio;

            // gets the sign to decide whether we want to add or subtract the previous ratio.
            int sign = Math.Sign(ratioDifference);

            // Check if next score ratio is within score ratio bounds.
            // If not then set return the adjusted ratio
            float adjustedRatio;
            // Example: previous 0.5, target 0.9 and max change 0.1 give 0.6; a change within the
            // limit is taken as is.
            if (Math.Abs(ratioDifference) <= maxRatioChange)
            {
                adjustedRatio = unweightedRatio;
            }
            else
            {
                adjustedRatio = Mathf.Clamp(previousRatio + (maxRatioChange * sign), 0f, 1f);                
            }

            return adjustedRatio;
        }
    }
}
