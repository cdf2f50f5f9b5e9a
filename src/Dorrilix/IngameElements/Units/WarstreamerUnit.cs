/*
 * Unit type that adds warstream skills to BasicUnit. Skill effects are chosen by skill id, and
 * unknown ids fall back to the base class. The Warstream skill creates an area object and
 * registers each target with this unit. Other skills add propaganda effects to the first target or
 * log intel about a target's warstream. The warstream is torn down before moving and on death, and
 * death also updates the score and refreshes the HUD. UpdateWarstreamingScore adds ongoing score
 * and lengthens the warstream.
 */
using UnityEngine;
using System.Collections.Generic;
using Dorrilix.Areas;
using System.Collections;
using System;
using System.Linq;

namespace Dorrilix.IngameElements.Units
{
    public class WarstreamerUnit : BasicUnit, IWarstreamerUnit
    {
        public WarstreamArea Warstream;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        public IEnumerator StartWarstreamCoroutine(IDynamicArea area)
        {
            // Any previous warstream is destroyed first, so a unit holds at most one.
            DestroyWarstream();
            var warstreamObj = AreaFactory.Create(AreaType.warstream, GetComponent<BasicUnit>(), area.Tiles);
            Warstream = warstreamObj.GetComponent<WarstreamArea>();
            // Targets is reset to an empty list before each target's AddToWarstream is called with
            // this unit.
            Warstream.Targets = new List<BasicUnit>();
            foreach(BasicUnit target in area.Targets)
            {
                target.AddToWarstream(GetComponent<WarstreamerUnit>());
            }
            yield break;
        }

        protected override IEnumerator SkillOnAreaCoroutine(IDynamicArea area, Skill skill)
        {
            // Ids are compared exactly; any other id runs the base skill handling.
            if (skill.Id == "Warstream")
                yield return StartCoroutine(StartWarstreamCoroutine(area));
            else if (skill.Id == "Martyrdom")
                yield return StartCoroutine(AppointMartyrCoroutine(area));
            else if (skill.Id == "CharacterFocus")
                yield return StartCoroutine(ApplyCharacterFocusCoroutine(area));
            else if (skill.Id == "StreamPiracy")
                yield return StartCoroutine(ApplyStreamPiracyCoroutine(area));
            else if (skill.Id == "Sniffing")
                yield return StartCoroutine(SniffCoroutine(area));
            else
                yield return StartCoroutine(base.SkillOnAreaCoroutine(area, skill));
        }

        protected override IEnumerator MovePathCoroutine(Queue<Point> path)
        {
            // Moving ends the warstream before the base path movement runs.
            DestroyWarstream();
            yield return StartCoroutine(base.MovePathCoroutine(path));
        }

        protected override IEnumerator DestroyUnitCoroutine()
        {
            // Warstream removal and the score update both happen before the base destruction
            // coroutine runs.
            DestroyWarstream();
            PenaliseMurderer(false);
            yield return StartCoroutine(base.DestroyUnitCoroutine());
        }

        public void DestroyWarstream()
        {
            // Destruye el warstream
            if (Warstream != null)
            {
                // In the editor, play mode included, DestroyImmediate removes the object at once;
                // in builds Destroy defers removal to the end of the frame.
                if (Application.isEditor)
                {
                    DestroyImmediate(Warstream.gameObject);
                    Warstream = null;
                }
                else
                {
                    Destroy(Warstream.gameObject);
                    Warstream = null;
                }
            }
        }

        /// <summary>
        /// This skill and the two after it need at least one target, since First() throws on an
        /// empty sequence.
        /// </summary>
        private IEnumerator AppointMartyrCoroutine(IDynamicArea area)
        {
            // Appoint first target as martyr
            area.Targets.First().Attributes.AddPropagandaEffect("Martyrdom", 5);
            yield break;
        }

        private IEnumerator ApplyCharacterFocusCoroutine(IDynamicArea area)
        {
            // Apply character focus effect to first target
            area.Targets.First().Attributes.AddPropagandaEffect("CharacterFocus", 4);
            yield break;
        }

        private IEnumerator ApplyStreamPiracyCoroutine(IDynamicArea area)
        {
            // Apply stream piracy effect to first target
            area.Targets.First().Attributes.AddPropagandaEffect("StreamPiracy", 3);
            yield break;
        }

        private IEnumerator SniffCoroutine(IDynamicArea area)
        {
            // Analyse target unit's warstream, if it has one. if not, taunt!
            var unit = area.Targets.First() as WarstreamerUnit;

            int warstreamUnitCount = unit?.Warstream?.Targets != null ? unit.Warstream.Targets.Count() : 0;

            // Enemy means any player type other than this unit's.
            var enemyWarstreamUnits = unit?.Warstream?.Targets != null ? unit.Warstream.Targets.Where(t => t.PlayerType != PlayerType).ToList() : new List<BasicUnit>();
            
            string analysisStr = string.Empty;
            
            if (warstreamUnitCount == 0)
            {
                analysisStr += $"Target's warstream has nothing. Ridiculous.";
            }

            else
            {
                analysisStr += $"Target's warstream has {warstreamUnitCount} units.";
                if(enemyWarstreamUnits.Count() > 0)
                {
                    analysisStr += $" There are {enemyWarstreamUnits.Count()} enemy units in the warstream! Let's see what we've got...";
                    // One random enemy from the warstream is picked, then one of three facts about
                    // it: speed, current against initial HP, or skill point recovery.
                    var randomTarget = enemyWarstreamUnits[new System.Random().Next(enemyWarstreamUnits.Count)];
                    int causeOfDeath = new System.Random().Next(3);
                    // The recovery shown is 35% of initial SP, floored: SP 10 gives 3.
                    if (causeOfDeath == 0) analysisStr += $" {randomTarget.name} in {randomTarget.position.ToString()} has speed {randomTarget.Stats.speed}";
                    else if (causeOfDeath == 1) analysisStr += $" {randomTarget.name} in {randomTarget.position.ToString()} has HP {randomTarget.Stats.HP.ToString()}, out of their {randomTarget.InitialStats.HP.ToString()}!";
                    else analysisStr += $" {randomTarget.name} in {randomTarget.position.ToString()} recovers {((int)Math.Floor(randomTarget.InitialStats.SP * 0.35f)).ToString()} skill points per turn. Hah.";
                }
                else
                {
                    analysisStr += " There's no enemy intel";
                }
            }

            GameObject.Find("GameLog").GetComponent<GameLog>().LogEvent(analysisStr);

            yield break;
        }

        private void PenaliseMurderer(bool selfInflicted = false)
        {
            // When the active unit belongs to this unit's player, the death counts as
            // self-inflicted whatever argument was passed.
            if (gameManager.ActiveUnit.PlayerType == PlayerType) selfInflicted = true;
            gameManager.ScoreController.UpdateScoreOnMurderingWarstreamer(this, selfInflicted);
            hudManager.RefreshScore();
        }

        public void UpdateWarstreamingScore()
        {
            gameManager.ScoreController.UpdateScoreOnOngoingWarstream(this);
            hudManager.RefreshScore();
            // Length grows by one on each call, after the score update and the HUD refresh.
            Warstream.Length += 1;
        }

    }
}
