/*
 * Central singleton that owns the level, battle, turn and score controllers on its own object and
 * exposes them through interfaces. DefaultExecutionOrder(-10) makes its Unity callbacks run before
 * default-order scripts. On start it resolves a level name, first from the level controller and
 * then from the active scene or SceneLoader, and loads that level into Level. Turn queries are
 * delegated to the turn controller. Victory checks end the game by logging the winner to GameLog
 * and reloading the scene through SceneLoader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dorrilix.Core.Managers
{
    [RequireComponent(typeof(BattleController))]
    [RequireComponent(typeof(TurnController))]
    [RequireComponent(typeof(LevelController))]
    [RequireComponent(typeof(Score.ScoreController))]
    [DefaultExecutionOrder(-10)]
    public class GameManager : Singleton<GameManager>, IGameManager
    {
        #region Editor variables
        public string LevelName { get; set; }
        #endregion

        #region Controllers
        private ILevelController _levelController;
        [HideInInspector]
        public ILevelController LevelController
        {
            get
            {
                // Each controller getter falls back to the component on this object; a value set
                // through the setter is non-null and so is kept instead.
                if (_levelController == null) _levelController = GetComponent<LevelController>();
                return _levelController;
            }

            set
            {
                _levelController = value;
            }
        }

        private IBattleController _battleController;
        [HideInInspector]
        public IBattleController BattleController
        {
            get
            {
                if (_battleController == null) _battleController = GetComponent<BattleController>();
                return _battleController;
            }

            set
            {
                _battleController = value;
            }
        }

        private ITurnController _turnController;
        [HideInInspector]
        public ITurnController TurnController
        {
            get
            {
                if (_turnController == null) _turnController = GetComponent<TurnController>();
                return _turnController;
            }

            set
            {
                _turnController = value;
            }
        }

        private Score.IScoreController _scoreController;
        [HideInInspector]
        public Score.IScoreController ScoreController
        {
            get
            {
                if (_scoreController == null) _scoreController = GetComponent<Score.ScoreController>();
                return _scoreController;
            }

            set
            {
                _scoreController = value;
            }
        }
        #endregion

        public ILevel Level { get; private set; }
        /// <summary>
        /// ActiveUnit is recomputed from the turn controller on every read; its setter discards any
        /// value.
        /// </summary>
        public IngameElements.Units.BasicUnit ActiveUnit { get { return GetActiveUnit(); } private set { } }
        /// <summary>
        /// The player here is the tag of the active unit's GameObject, not its PlayerType.
        /// </summary>
        public string ActivePlayer { get { return GetActiveUnit().gameObject.tag; } private set { } }

        protected override void InitializeOnStart()
        {
            string levelName = this.LevelController.GetLevelName();
            // An empty name from the level controller falls back to GetLevelName, which also
            // writes LevelName in a standalone scene.
            LevelName = !string.IsNullOrEmpty(levelName) ? levelName : GetLevelName();
            // Without a name SetLevel is never called, so Level stays null.
            if (string.IsNullOrEmpty(LevelName))
            {
                Debug.LogError("Couldn't load level name : Aborting level load.");
                return;
            }
            SetLevel(LevelName);
        }

        #region Level Setter
        public void SetLevel(string levelName)
        {
            try
            {
                // Only a NullReferenceException is caught and logged; Level then keeps its
                // previous value, and other exceptions propagate.
                Level = GetLevel(levelName);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.LogError($"Couldn't load level {levelName}: {ex.Message}");
            }
        }
        #endregion
        #region Methods

        #region Check functions
        public bool IsStandAloneScene()
        {
            // Any active scene whose name is not GameManager counts as standalone.
            if (SceneManager.GetActiveScene().name != "GameManager") return true;
            return false;
        }

        public void CheckVictoryConditions()
        {
            // The winner by domination is the player of the unit acting at the moment. The score
            // check runs only when no side has been wiped out.
            if (!BothPlayersHaveUnits())
            {
                // The winner string is the active unit's PlayerType as text, for example player1.
                string winner = GetActiveUnit().GetComponent<IngameElements.Units.BasicUnit>().PlayerType.ToString();
                string victoryType = "Domination";
                EndGame(winner, victoryType);
            }
            else if (ScoreController.AnyPlayerOverScoreAndTurnThreshold())
            {
                // Item1 is the winner's name and Item2 is placed before the word Score to form the
                // victory type.
                var scoreVictoryValues = ScoreController.GetScoreVictoryValues();
                string winner = scoreVictoryValues.Item1;
                string victoryType = string.Format("{0} Score", scoreVictoryValues.Item2);
                EndGame(winner, victoryType);
            }
        }
        #endregion
        public void EndGame(string winner, string victoryType)
        {
            // Requires a scene object named GameLog that carries a GameLog component.
            GameObject.Find("GameLog").GetComponent<GameLog>().LogEvent($"{winner} won!!! Congratulations on their {victoryType} victory.");
            IsStandAloneScene();
            // The reload runs as a coroutine on this manager, so disabling or destroying this
            // object before it finishes stops it.
            StartCoroutine(SceneLoader.Instance.ReloadScene(3));
        }

        #region Getters
        public IngameElements.Units.BasicUnit GetActiveUnit()
        {
            return TurnController.ActiveUnit.GetComponent<IngameElements.Units.BasicUnit>();
        }
        public List<GameObject> GetUnitObjectsOnLevel()
        {
            return TurnController.GetUnitsOnLevel();
        }

        public bool BothPlayersHaveUnits()
        {
            return TurnController.BothPlayersHaveUnits();
        }

        public List<string> GetPlayers()
        {
            return TurnController.GetPlayers();
        }
        #endregion

        #region Actions
        public void EndTurnAction()
        {
            BattleController.EndTurnAction();
        }

        public string GetLevelName()
        {
            // In a standalone scene the scene's own name is the level name and is cached in
            // LevelName; otherwise the name comes from SceneLoader.
            if (IsStandAloneScene())
            {
                LevelName = SceneManager.GetActiveScene().name;
                return LevelName;
            }
            else
                return SceneLoader.Instance.sceneName;
        }

        public ILevel GetLevel(string levelName)
        {
            // Loading is left entirely to the level controller; SetLevel is what stores the result
            // in Level.
            return LevelController.LoadLevel(levelName);
        }
        #endregion

        #endregion
    }
}
