/*
 * Declares the score controller's contract: per-turn updates, a victory check and its values, and
 * score changes on kills and warstreamer events, plus two empty interfaces.
 */
using System;
using Dorrilix.IngameElements.Units;

namespace Dorrilix.Score
{
    public interface IScoreController
    {
        void UpdateOnNewTurn(int turnNumber);
        bool AnyPlayerOverScoreAndTurnThreshold();
        Tuple<string, string> GetScoreVictoryValues();
        void UpdateScoreOnKillingUnit(BasicUnit killedUnit);
        void UpdateScoreOnOngoingWarstream(WarstreamerUnit warstreamer);
        void UpdateScoreOnMurderingWarstreamer(WarstreamerUnit warstreamer, bool selfInflicted = false);
    }

    public interface IGameScore
    {
    }

    public interface IScoreRatio
    {
    }
}
