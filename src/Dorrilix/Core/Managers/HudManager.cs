/*
 * Singleton that drives the battle HUD: the sliding new-round banner, pooled floating damage and
 * propaganda numbers, the health-bar and turn-order toggles, the pause overlay and the score
 * panel. On Awake it loads the two text-effect prefabs from Resources and warms a pool of 10 for
 * each. It also finds the BattleOverlayCanvas, which the pause and score methods search by child
 * name. Unit, queue and score data are read from the GameManager singleton on each call.
 */
using Dorrilix.Score;
using Dorrilix.IngameElements.Units;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Dorrilix.Core.Managers
{
    [RequireComponent(typeof(CursorController))]
    public class HudManager : Singleton<HudManager>, IHudManager
    {
        [HideInInspector]
        public CursorController CursorController;

        public Text NewRoundText;

        private GameObject damagePrefab;
        private GameObject propagandaPrefab;
        private GameObject battleOverlayCanvas;

        override protected void InitializeOnAwake()
        {
            damagePrefab = Resources.Load<GameObject>("Prefabs/UI/Canvas/FallingTextEffect");
            propagandaPrefab = Resources.Load<GameObject>("Prefabs/UI/Canvas/AscendingTextEffect");
            PoolManager.WarmPool(damagePrefab, 10);
            PoolManager.WarmPool(propagandaPrefab, 10);
            CursorController = GetComponent<CursorController>();
            // Found by name once; if it is missing here, TogglePauseOverlay and RefreshScore fail
            // when called.
            battleOverlayCanvas = GameObject.Find("BattleOverlayCanvas");
        }

        public void NewRoundAnimation()
        {
            StartCoroutine(NewRoundAnimationCoroutine());
        }

        public IEnumerator NewRoundAnimationCoroutine()
        {
            NewRoundText.gameObject.SetActive(true);
            // The banner is placed off to the right at x 550 before the first tween runs.
            NewRoundText.GetComponent<RectTransform>().anchoredPosition = new Vector3(550f, 0f, 0f);
            yield return new WaitForEndOfFrame();
            // With time 2 the banner slides in over 1 s, holds for 1 s, slides out to x -550 over
            // 1 s and is then hidden, about 3 s in all.
            float time = 2f;

            iTween.MoveTo(NewRoundText.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0,
                "time", time / 2f, "easetype", iTween.EaseType.easeInOutSine));
            yield return new WaitForSeconds(time / 2f);
            yield return new WaitForSeconds(1f);
            iTween.MoveTo(NewRoundText.gameObject, iTween.Hash("islocal", true, "x", -550, "y", 0,
                "time", time / 2f, "easetype", iTween.EaseType.linear));

            yield return new WaitForSeconds(time / 2f);
            NewRoundText.gameObject.SetActive(false);
        }

        public void ShowPropagandaIncrease(int propagandaIncrease, Vector3 position, PlayerType playerType)
        {
            var propagandaString = propagandaIncrease.ToString();
            // player1 is shown in blue and every other player in red.
            Color propagandaColor = playerType == PlayerType.player1 ? Color.blue : Color.red;
            PoolManager.SpawnObject(propagandaPrefab).GetComponent<AscendingTextEffect>().DoAnimation(position + Vector3.up, propagandaString, propagandaColor);
        }

        public void ShowDamage(int numDamage, Vector3 position)
        {
            string numDamageString = numDamage.ToString();
            // Zero damage is shown as Miss! instead of 0.
            if (numDamageString == "0") numDamageString = "Miss!";
            // Text starts one unit above the given world position.
            PoolManager.SpawnObject(damagePrefab).GetComponent<FallingTextEffect>().DoAnimation(position + Vector3.up, numDamageString);
        }

        public void ToggleHealthBarsVisibility()
        {
            foreach (var unitObj in Singleton<GameManager>.Instance.TurnController.GetUnitsOnLevel())
            {
                var unit = unitObj.GetComponent<BasicUnit>();
                unit.ToggleUnitUIVisibility();
            }
        }

        public void ToggleShowActionOrder()
        {
            var queueOne = Singleton<GameManager>.Instance.TurnController.GetCurrentTurnQueue();
            var queueTwo = Singleton<GameManager>.Instance.TurnController.GetNextTurnQueue();
            RefreshUnitsActionOrder();
            foreach (var unitObject in queueOne.Concat(queueTwo))
            {
                var unit = unitObject.GetComponent<BasicUnit>();
                // Order numbers are refreshed just before this, and each unit's marker is flipped
                // on its own rather than all being set to one state.
                unit.TurnOrderObject.SetActive(!unit.TurnOrderObject.activeSelf);
            }
        }

        public void RefreshUnitsActionOrder()
        {
            var queueOne = Singleton<GameManager>.Instance.TurnController.GetCurrentTurnQueue();
            var queueTwo = Singleton<GameManager>.Instance.TurnController.GetNextTurnQueue();

            // Current-turn units are numbered from 1 in queue order.
            for (int i = 0; i < queueOne.Count; i++)
            {
                var unit = queueOne[i].GetComponent<BasicUnit>();
                unit.UpdateTurnOrderUI(i + 1, TurnOrder.TurnType.CurrentTurn);
            }

            for (int i = 0; i < queueTwo.Count; i++)
            {
                var unit = queueTwo[i].GetComponent<BasicUnit>();
                // In the next-turn queue only the last unit gets 0 as a current-turn marker and
                // every other unit gets -1 as next turn; with three units this gives -1, -1, 0.
                if (i == queueTwo.Count - 1)
                    unit.UpdateTurnOrderUI(0, TurnOrder.TurnType.CurrentTurn);
                else
                    unit.UpdateTurnOrderUI(-1, TurnOrder.TurnType.NextTurn);
            }
        }

        public bool OverlapsWithMovementArea(Point destiny)
        {
            // Bit mask that selects only the MovementArea layer.
            int layerMask = 1 << LayerMask.NameToLayer("MovementArea");
            // A zero-length ray cast from the tile's centre (point plus 0.5) acts as a point test,
            // limited to depths -10 through 10.
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(destiny.x + 0.5f, destiny.y + 0.5f), Vector2.zero, Mathf.Infinity, layerMask, -10, 10);
            // A miss leaves collider null, and the resulting NullReferenceException is treated as
            // no overlap.
            try
            {
                if (hit.collider.tag == "MovementTile") return true;
                else return false;
            }
            catch (System.NullReferenceException)
            {
                return false;
            }
        }

        public void TogglePauseOverlay()
        {
            // Each call flips the PauseOverlay child of the canvas.
            var pauseOverlay = battleOverlayCanvas.gameObject.transform.Find("PauseOverlay").gameObject;
            pauseOverlay.SetActive(!pauseOverlay.activeSelf);
        }

        public void RefreshScore()
        {
            // Get the game manager and score controller
            
            var scoreController = Singleton<GameManager>.Instance.GetComponent<ScoreController>();
            // Get the relevant script information for the UI
            var gameScore = scoreController.Score;
            // Each player's shown score is warfare plus propaganda points; index 0 is P1 and index
            // 1 is P2.
            battleOverlayCanvas.transform.Find("Score").transform.Find("Player1Score").Find("Score").GetComponent<Text>().text = $"P1 Score: {gameScore.PlayerScores[0].WarfarePoints + gameScore.PlayerScores[0].PropagandaPoints}";
            battleOverlayCanvas.transform.Find("Score").transform.Find("Player2Score").Find("Score").GetComponent<Text>().text = $"P2 Score: {gameScore.PlayerScores[1].WarfarePoints + gameScore.PlayerScores[1].PropagandaPoints}";
            // Ratio index 1 fills the warfare bar and index 0 fills the propaganda bar.
            battleOverlayCanvas.transform.Find("Score").transform.Find("WarfareScoreBar").Find("Bar").GetComponent<Image>().fillAmount = scoreController.CurrentRatios[1];
            battleOverlayCanvas.transform.Find("Score").transform.Find("PropagandaScoreBar").Find("Bar").GetComponent<Image>().fillAmount = scoreController.CurrentRatios[0];
        }
    }
}
