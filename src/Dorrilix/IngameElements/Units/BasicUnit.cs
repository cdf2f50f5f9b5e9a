using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Dorrilix.Core.Managers;
using Dorrilix.Areas;
using Dorrilix.Units.Animations;

namespace Dorrilix.IngameElements.Units
{
    /// <summary>
    /// The BasicUnit class is a base class for all game units.
    /// It contains most methods and variables that are shared by
    /// all units. New unit classes should extend this one for functionality.
    /// </summary>
    public class BasicUnit : MonoBehaviour, IBasicUnit, ILoadGameManager, ILoadHudManager
    {
        //List of classes that the unit holds
        //Enums are not used because new classes could happen in new releases of the game
        [HideInInspector] public UnitAttributes Attributes;
        //Unit base stats
        [HideInInspector] public UnitStats InitialStats;
        //Unit stats that change during gameplay (HP, SP)
        [HideInInspector] public UnitStats Stats;
        //Unit basic attacks and skills
        [HideInInspector] public List<string> Skills;
        //Basic Attack used when not specified, even if unit doesn't know it.
        public string BasicAttack;
        //UI canvas with spinning gear
        GameObject healthBarObject;
        GameObject skillPointsMeter;
        public GameObject TurnOrderObject;
        Image healthBar;
        iTweenHelper iTweenHelper;
        //Current game state manager
        protected IGameManager gameManager;
        protected IHudManager hudManager;
        //Team unit belongs to
        public PlayerType PlayerType;
        public UnitType unitType = UnitType.NoType;
        [HideInInspector] public Vector2 goPosition;
        //Movement speed between tiles
        float movementSpeed = 0.09f;
        //Minimum distance error when doing movement
        float minDistanceError = 0.025f;
        //Warstreamers currently streaming the unit
        public List<WarstreamerUnit> StreamedBy = new List<WarstreamerUnit>();
        //Unit's parent has another transform, so we need it to be able to animate the unit everywhere reliably
        [HideInInspector] public Transform parent;

        #region Manager setup
        public void ReferenceGameManager()
        {
            if (GameObject.Find("GameManager"))
            {
                this.gameManager = GameManager.Instance;
            }
            else
            {
                this.gameManager = null;
                Debug.LogWarning("Couldn't reference Game Manager.");
            }
        }
        public void LoadGameManager(IGameManager controller)
        {
            this.gameManager = controller;
        }

        public void ReferenceHudManager()
        {
            GameObject hudManager = GameObject.Find("HudManager");
            if (hudManager && hudManager.tag == "Singleton")
            {
                this.hudManager = HudManager.Instance;
            }
            else
            {
                this.hudManager = null;
                Debug.LogWarning("Couldn't reference Hud Controller.");
            }
        }

        public void LoadHudManager(IHudManager controller)
        {
            this.hudManager = controller;
        }
        #endregion

        #region HUD setup
        /// <summary>
        /// Fetch unit's attributes using the UnitAttributes script and instantiate in-game graphical
        /// interfaces. Also initializes any game related variables specific for the unit(such as Warstreams).
        /// </summary>
        protected virtual void Awake()
        {
            try //Attempt to get unit's parent
            {
                // A unit with no parent throws a NullReferenceException on
                // transform.parent.gameObject, which is caught below.
                this.parent = this.gameObject.transform.parent.gameObject.transform;
            }
            catch (NullReferenceException) //Create new parent if unit is orphan
            {
                Debug.Log("Could not find unit's parent. Creating one.");
                // A new parent is created so the HUD canvases and Destroy(transform.parent) always
                // have a root.
                this.parent = new GameObject().transform;
                this.gameObject.transform.SetParent(this.parent);
            }
            //Works like a replacement for "Position". We won't be using GameObject.transform.position because it would
            //mess with the rotation animations. This way we can move the parent, which has no animations, and keep the
            //unit rotating no matter where it is.
            goPosition = parent.position;
        }
        protected virtual void Start()
        {
            Attributes = this.gameObject.GetComponent<UnitAttributes>();
            Stats = Attributes.Stats;
            InitialStats = Attributes.InitialStats;
            Skills = Attributes.Skills;
            // The HUD builders need parent (set in Awake) and Attributes.Stats (set just above),
            // so they must run after both.
            InstantiateHealthBar();
            InstantiateSkillPointMeter();
            InstantiateTurnOrderIndicator();
            iTweenHelper = gameObject.AddComponent<iTweenHelper>();
            //Load Game's Managers
            this.ReferenceGameManager();
            this.ReferenceHudManager();
            // The colour depends on PlayerType. Player 1 is blue, player 2 is red and any other
            // team is green.
            EnableDebugColorMask();
        }
        //Updates unit's status.
        public void UpdateUnitAttributes()
        {
            Attributes.UpdateBuffStatus();
            Attributes.UpdatePropagandaEffects();
            Attributes.RecoverSkillPoints();
            skillPointsMeter.GetComponent<SkillPointMeter>().UpdateMeter(Attributes.Stats.SP, Attributes.InitialStats.SP);
        }
        public void UpdateTurnOrderUI(int order, TurnOrder.TurnType turnType)
        {
            this.TurnOrderObject.GetComponent<TurnOrder>().UpdateMeter(order, turnType);
        }
        #endregion

        #region Movement
        [HideInInspector]
        public Point position {
            get {
                // The tile comes from the unit's own transform, not the parent, and is rounded to
                // the nearest integer.
                int x = Mathf.RoundToInt(transform.position.x);
                int y = Mathf.RoundToInt(transform.position.y);
                return new Point(x, y);
            }
            private set { }
        }
        public void ChangePosition(Point destiny)
        {
            Point currentPosition = position;
            // The old cell is cleared before the new one is written, so a call with the current
            // tile leaves the unit still registered.
            gameManager.Level.UnitsInfo[currentPosition.x, currentPosition.y] = null;
            gameManager.Level.UnitsInfo[destiny.x, destiny.y] = this.gameObject;
            // Both the unit and its parent move, keeping goPosition-style parent placement and the
            // sprite together.
            transform.position = parent.position = new Vector2(destiny.x, destiny.y);
        }
        public void MovePath(Queue<Point> path)
        {
            StartCoroutine(MovePathCoroutine(path));
        }
        protected virtual IEnumerator MovePathCoroutine(Queue<Point> path)
        {
            if (path == null)
            {
                Debug.Log("No path could be found");
                yield break;
            }
            // This flag is cleared only at the end of the loop. A path that is not null but empty
            // still sets it and clears it at once.
            GameState.Instance.playingUnitMovementAnim = true;
            while (path.Count != 0)
            {
                Point currentPosition = position;
                Point nextPosition = path.Dequeue();
                //As long as we have nodes in the queue, continue to move the unit
                //Yields null between each movement, then updates to the next position
                yield return StartCoroutine(WaitEndOfMovement(nextPosition));
                // The occupancy grid changes only after the tile step ends, so during the move the
                // unit is still recorded on its old tile.
                gameManager.Level.UnitsInfo[currentPosition.x, currentPosition.y] = null;
                gameManager.Level.UnitsInfo[nextPosition.x, nextPosition.y] = this.gameObject;
            }
            // Only transform is snapped here, not parent, so the two can differ slightly after a
            // move.
            transform.position = new Vector2(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y));
            GameState.Instance.playingUnitMovementAnim = false;
            CheckWarstreams(GetWarstreamsInPosition());
        }
        IEnumerator WaitEndOfMovement(Point destiny)
        {
            // The start is rounded to the tile, so a unit left slightly off-grid first snaps to
            // it.
            Vector2 currentPosition = new Vector2(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y));
            Vector2 targetPosition = new Vector2(destiny.x, destiny.y);
            // The loop steps 0.09 per frame on each axis until within 0.025. The last step on an
            // axis stops at the tile instead of overshooting it.
            while (Vector2.Distance(currentPosition, targetPosition) >= this.minDistanceError)
            {
                if (targetPosition.x < currentPosition.x)
                {
                    currentPosition.x -= Math.Min(this.movementSpeed, currentPosition.x - targetPosition.x);
                }
                else if (targetPosition.x > currentPosition.x)
                {
                    currentPosition.x += Math.Min(this.movementSpeed, targetPosition.x - currentPosition.x);
                }
                if (targetPosition.y < currentPosition.y)
                {
                    currentPosition.y -= Math.Min(this.movementSpeed, currentPosition.y - targetPosition.y);
                }
                else if (targetPosition.y > currentPosition.y)
                {
                    currentPosition.y += Math.Min(this.movementSpeed, targetPosition.y - currentPosition.y);
                }
                transform.position = parent.position = currentPosition;
                yield return null;
            }
            yield break;
        }
        #endregion

        #region Skills
        public IEnumerator SkillOnSingleUnit(BasicUnit target, Skill skill)
        {
            //Spend skill points if skill isn't free (cost -1 means the skill is free)
            if (skill.Cost != -1)
            {
                // SP is not checked against the cost here, so it can go negative. Callers must
                // check affordability first.
                Attributes.Stats.SP -= skill.Cost;
                this.skillPointsMeter.GetComponent<SkillPointMeter>().UpdateMeter(this.Attributes.Stats.SP, this.Attributes.InitialStats.SP);
            }
            //Applies skill animation and effects
            yield return StartCoroutine(SkillOnSingleUnitCoroutine(target, skill));
        }
        public IEnumerator SkillOnArea(IDynamicArea area, Skill skill)
        {
            //Spend skill points if skill isn't free (cost -1 means the skill is free)
            if (skill.Cost != -1)
            {
                Attributes.Stats.SP -= skill.Cost;
                this.skillPointsMeter.GetComponent<SkillPointMeter>().UpdateMeter(this.Attributes.Stats.SP, this.Attributes.InitialStats.SP);
            }
            //Applies skill animation and effects
            yield return StartCoroutine(SkillOnAreaCoroutine(area, skill));
        }
        //Executes specific skill using pattern switch-case
        private IEnumerator SkillOnSingleUnitCoroutine(BasicUnit target, Skill skill)
        {
            switch (skill.Id)
            {
                case "MeleeAttack":
                    yield return StartCoroutine(MeleeAttackCoroutine(target));
                    break;
                case "RangedAttack":
                    yield return StartCoroutine(RangedAttackCoroutine(target));
                    break;
                case "Defend":
                    // Defend always buffs the caster, not the target passed in.
                    yield return StartCoroutine(DefendCoroutine(this));
                    break;
            }
        }
        protected virtual IEnumerator SkillOnAreaCoroutine(IDynamicArea area, Skill skill)
        {
            //Fills targets with targets of the area
            List<GameObject> targets = new List<GameObject>();
            foreach (BasicUnit unit in area.Targets)
            {
                targets.Add(unit.gameObject);
            }
            switch (skill.Id)
            {
                case "Barrage":
                    yield return StartCoroutine(BarrageSequenceCoroutine(area.Caster.gameObject, targets));
                    break;
                case "Charge":
                    IChargeArea chargeArea = area as IChargeArea;
                    // The cast assumes a "Charge" skill always comes with an IChargeArea; any
                    // other area gives null here.
                    if (!chargeArea.TargetCanBeReached)
                    {
                        Debug.LogError("Charging unit can't reach their target!");
                        yield break;
                    }
                    yield return StartCoroutine(ChargeSequenceCoroutine(chargeArea.Caster.gameObject,
                        chargeArea.ChargeTarget.gameObject, chargeArea.MovingTowards, chargeArea.TargetCanBeMoved,
                        chargeArea.Distance));
                    break;
                case "Cannon":
                    yield return StartCoroutine(LaserCannonSequenceCoroutine(area, area.Caster.gameObject, targets));
                    break;
                case "Grenade":
                    yield return StartCoroutine(GrenadeSequenceCoroutine(area));
                    break;
                default:
                    Debug.LogError(string.Format("Could not find skill action coroutine to match with requested skill: {0}", skill.Name));
                    yield break;
            }
        }
        //Required parameters: attacker, target (all targets does not damage caster), damage
        private int CalculatePhysicalDamage(BasicUnit unit, int damageValue, int criticalChance=0, int variableDamagePercentage=0, int evasionRate=0)
        {
            var attacker = this;
            var defender = unit;
            //Check for evasion rate. Evasion rate = 0 means unit can't evade
            if (UnityEngine.Random.Range(0, 100) < evasionRate)
            {
                // An evaded hit returns 0. Callers skip ApplyDamage when damage is 0 but still
                // show the 0 on the HUD.
                return 0;
            }
            //Class advantage modifier
            var classModifier = CalculateClassModifier(attacker, defender);
            //Calculate and round up normal damage
            var normalDamage = Math.Ceiling(attacker.Stats.physicalAttack * 2 * classModifier);
            //Reduce damage by defense points
            int reducedDamage = (normalDamage - defender.Stats.physicalDefense <= 0) ? 1 : (int)normalDamage - defender.Stats.physicalDefense;
            // Integer math truncates the spread. Example: reducedDamage 6 at 15% gives 90 / 100 =
            // 0, so small hits get no variation.
            int defAdjustment = reducedDamage * variableDamagePercentage / 100;
            // Random.Range with ints excludes the upper bound, so the roll falls in [reduced -
            // adj, reduced + adj - 1]. With variableDamagePercentage 0 both bounds are equal and
            // the result is reducedDamage. Example: reduced 20 at 15% gives adj 3 and a roll of
            // 17..22.
            int totalDamage = UnityEngine.Random.Range(reducedDamage - defAdjustment, reducedDamage + defAdjustment);
            if (totalDamage <= 0)
            {
                // Variation can drive the roll to 0 or below, and that is raised back to 1 here. A
                // 0 result therefore only ever means an evasion.
                return 1;
            }
            //Enable critical hit if criticalChance by criticalChance
            if (UnityEngine.Random.Range(0, 100) < criticalChance)
            {
                // The critical bonus is 30% of the pre-variation reducedDamage, truncated, not of
                // the rolled value. Example: reduced 12 adds 3.
                totalDamage += (reducedDamage * 30 / 100); //30% extra damage on critical hits
            }
            return totalDamage;
        }

        private double CalculateClassModifier(BasicUnit attacker, BasicUnit defender)
        {
            double classModifier = 0;
            //If an anti-tank hits a tank, damage prevailing is bigger than normal
            if (attacker.Attributes.Classes.Any("Antitank".Contains) && defender.Attributes.Classes.Any("Tank".Contains))
            {
                classModifier += 1.7f;
            }
            // With no matchup bonus the modifier stays 0, and it is reset to 1.0 so damage is not
            // zeroed.
            if (classModifier <= 0.0)
            {
                classModifier = 1.0;
            }
            return classModifier;
        }

        #endregion

        #region Skill Attacks
        private IEnumerator MeleeAttackCoroutine(BasicUnit target)
        {
            Point position = target.position;
            var targetEvasionRate = gameManager.Level.TerrainInfo[position.x, position.y].evasionRate;
            var damage = this.CalculatePhysicalDamage(target, Stats.physicalAttack, 15, 20, targetEvasionRate);
            yield return StartCoroutine(MeleeSequenceCoroutine(this.gameObject, target.gameObject, damage));
        }
        private IEnumerator RangedAttackCoroutine(BasicUnit target)
        {
            Point position = target.position;
            var targetEvasionRate = gameManager.Level.TerrainInfo[position.x, position.y].evasionRate;
            var damage = this.CalculatePhysicalDamage(target, Stats.physicalAttack, 10, 15, targetEvasionRate);
            yield return StartCoroutine(RangedSequenceCoroutine(this.gameObject, target.gameObject, damage));
        }
        #endregion

        #region Skills Effects
        /// <summary>
        /// Applies a script with damage and receiveDamageAnimation type which is usually Squeeze or Shove
        /// </summary>
        /// <param name="damage"></param>
        /// <param name="damageAnimation"></param>
        public void ApplyDamage(int damage, ReceiveDamageAnimations damageAnimation = ReceiveDamageAnimations.squeeze)
        {
            StartCoroutine(ApplyDamageCoroutine(damage, damageAnimation));
        }
        public void Defend(BasicUnit self)
        {
            StartCoroutine(DefendCoroutine(self));
        }
        private IEnumerator DefendCoroutine(BasicUnit self)
        {
            // The buff scales physicalDefense by 1.25; the last argument is passed to ApplyBuff as
            // 1.
            self.Attributes.ApplyBuff("physicalDefense", 1.25f, 1);
            yield break;
        }

        #endregion


        #region Animations
        private IEnumerator ApplyDamageCoroutine(int damage, ReceiveDamageAnimations damageAnimation = ReceiveDamageAnimations.squeeze)
        {
            if (damageAnimation == ReceiveDamageAnimations.squeeze)
            {
                yield return this.StartCoroutine(SqueezeCoroutine(this.gameObject));
            }
            else if (damageAnimation == ReceiveDamageAnimations.shove)
            {
                yield return this.StartCoroutine(ShoveCoroutine(this.gameObject));
            }

            this.Stats.HP -= damage;
            // HP can drop below 0, which makes the fill negative; that only happens on the path
            // where the unit is destroyed.
            this.healthBar.fillAmount = (float)this.Stats.HP / this.InitialStats.HP;
            Debug.Log(damage + " received, HP left: " + this.Stats.HP);

            // Death skips the de-squeeze or de-shove animation, because the unit is removed
            // instead.
            if (this.Stats.HP <= 0)
            {
                yield return this.StartCoroutine(DestroyUnitCoroutine());
            }
            else if (damageAnimation == ReceiveDamageAnimations.squeeze)
            {
                yield return StartCoroutine(DeSqueezeCoroutine(this.gameObject));
            }
            else if (damageAnimation == ReceiveDamageAnimations.shove)
            {
                yield return StartCoroutine(DeShoveCoroutine(this.gameObject));
            }
        }
        /// <summary>
        /// A wrapper for the Destroy Unit Coroutine
        /// </summary>
        protected virtual void DestroyUnit()
        {
            StartCoroutine(DestroyUnitCoroutine());
        }
        /// <summary>
        /// A coroutine that animates a unit being destroyed
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator DestroyUnitCoroutine()
        {
            Debug.Log(String.Format("Destroying unit {0} process starts", this.name));

            yield return this.StartCoroutine(TurnUpsideDownCoroutine(this.gameObject));
            yield return this.StartCoroutine(FadeOutCoroutine(this.gameObject));

            Debug.Log(String.Format("Removing {0} from queue", this.name));
            // The unit leaves the turn queue and score is updated before the GameObject is
            // destroyed, so both still get a live reference.
            gameManager.TurnController.RemoveUnit(this.gameObject);
            Debug.Log(String.Format("Updating {0}'s score", this.name));
            gameManager.ScoreController.UpdateScoreOnKillingUnit(this);

            // Refreshes score on hud
            hudManager.RefreshScore();
            // Warstream removal
            foreach (WarstreamerUnit warstreamer in StreamedBy.ToList())
            {
                RemoveFromWarstream(warstreamer);
            }

            Debug.Log(String.Format("Destroying {0}'s gameobject", this.name));
            // The parent is destroyed so the HUD canvases under it go away as well.
            Destroy(this.transform.parent.gameObject);
        }
        /// <summary>
        /// Gets tiles which the unit is currently located. Useful for warstreams.
        /// </summary>
        /// <returns></returns>
        public List<WarstreamArea> GetWarstreamsInPosition()
        {
            // Create layer mask
            int layerMask = 1 << LayerMask.NameToLayer("WarstreamArea");
            // Make a raycast
            RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(this.transform.position.x + 0.5f, this.transform.position.y + 0.5f), Vector2.zero, Mathf.Infinity, layerMask, -1f, 10f);
            // Return areas which the raycast hit
            return hits.Select(h => h.collider.transform.parent.GetComponent<WarstreamArea>()).ToList();
        }
        /// <summary>
        /// Iterates current warstreams to apply them to the unit if it's not streamed. Also removes streams from tiles which the
        /// unit has left.
        /// </summary>
        /// <param name="currentWarstreams"></param>
        public void CheckWarstreams(List<WarstreamArea> currentWarstreams)
        {
            // With nothing to add or remove, the method returns early.
            if (currentWarstreams.Count < 1 && StreamedBy.Count < 1)
            {
                return;
            }
            // Find the warstreams that no longer apply to the unit
            var warstreamsToLeave = StreamedBy.Except(currentWarstreams.Select(w => w.Caster)).Select(w => (WarstreamerUnit) w).Select(w => w.Warstream).ToList();
            // Proceed to unstream unit
            for (int i = 0; i < warstreamsToLeave.Count; i++)
            {
                RemoveFromWarstream(warstreamsToLeave[i].Caster as WarstreamerUnit);
            }

            for (int i = 0; i < currentWarstreams.Count; i++)
            {
                var unitWarstreamer = currentWarstreams[i].Caster;
                // If the unit is not already being streamed by that warstreamer, find that caster and apply stream
                if (!StreamedBy.Any(s => s.GetInstanceID() == unitWarstreamer.GetInstanceID()))
                {
                    AddToWarstream(unitWarstreamer as WarstreamerUnit);
                }
            }
        }

        public void AddToWarstream(WarstreamerUnit warstreamer)
        {
            StreamedBy.Add(warstreamer.GetComponent<WarstreamerUnit>());
            warstreamer.Warstream.Targets.Add(this.GetComponent<BasicUnit>());
        }

        public void RemoveFromWarstream(WarstreamerUnit warstreamer)
        {
            StreamedBy.Remove(warstreamer);
            warstreamer.Warstream.Targets.Remove(this.GetComponent<BasicUnit>());
        }
        /// <summary>
        /// Creates the unit's health bar. This element has normal low-depth sorting because it
        /// is part of the object we recorded with Unity's record (smooth out the animation)
        /// </summary>
        public void InstantiateHealthBar()
        { //It's called a HealthBar, but it's a spinning gear + hp bar
            this.healthBarObject = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Canvas/HealthBar/HealthBarCanvas", typeof(GameObject)));
            healthBarObject.name = "HealthBar";
            healthBarObject.transform.SetParent(this.parent);
            healthBarObject.transform.position = parent.position;
            healthBarObject.transform.localPosition = new Vector3(0.5f, 0.9f, 0.0f);
            healthBarObject.GetComponent<Canvas>().sortingLayerName = "Units";
            this.healthBar = healthBarObject.transform.Find("Background/Bar").GetComponent<Image>();
        }
        public void ToggleUnitUIVisibility()
        {
            this.healthBarObject.SetActive(!healthBarObject.activeSelf);
            this.skillPointsMeter.SetActive(!skillPointsMeter.activeSelf);
        }
        public void EnableDebugColorMask()
        {
            switch (this.PlayerType)
            {
                case PlayerType.player1:
                    this.GetComponent<SpriteRenderer>().color = Color.blue;
                    break;
                case PlayerType.player2:
                    this.GetComponent<SpriteRenderer>().color = Color.red;
                    break;
                default:
                    this.GetComponent<SpriteRenderer>().color = Color.green;
                    break;
            }
        }
        /// <summary>
        /// Creates the unit's skill points meter. This element has normal low-depth sorting because it
        /// is part of the object we recorded with Unity's record (smooth out the animation)
        /// </summary>
        public void InstantiateSkillPointMeter()
        {
            GameObject skillPointsMeterPrefab = (GameObject)Resources.Load("Prefabs/UI/Canvas/SkillPoints/SkillPointsMeter", typeof(GameObject));
            skillPointsMeter = Instantiate(skillPointsMeterPrefab);
            skillPointsMeter.name = "SkillPointsMeter";
            skillPointsMeter.transform.SetParent(parent);
            skillPointsMeter.transform.position = parent.position;
            skillPointsMeter.transform.localPosition = new Vector2(0.5f, 0.14f);
            skillPointsMeter.GetComponent<Canvas>().sortingLayerName = "Units";
            skillPointsMeter.GetComponent<SkillPointMeter>().UpdateMeter(this.Attributes.Stats.SP, this.Attributes.InitialStats.SP);
        }

        /// <summary>
        /// Creates the unit's turn order sequence. This element has normal low-depth sorting because it
        /// is part of the object we recorded with Unity's record (smooth out the animation)
        /// </summary>
        public void InstantiateTurnOrderIndicator()
        {
            GameObject turnOrderPrefab = (GameObject)Resources.Load("Prefabs/UI/Canvas/TurnOrder/TurnOrder", typeof(GameObject));
            TurnOrderObject = Instantiate(turnOrderPrefab);
            TurnOrderObject.name = "TurnOrder";
            TurnOrderObject.transform.SetParent(parent);
            TurnOrderObject.transform.position = parent.position;
            TurnOrderObject.transform.localPosition = new Vector2(0.2f, 0.9f);
            TurnOrderObject.GetComponent<Canvas>().sortingLayerName = "Units";
            // -1 with CurrentTurn is the starting value before any turn order is assigned.
            TurnOrderObject.GetComponent<TurnOrder>().UpdateMeter(-1, TurnOrder.TurnType.CurrentTurn);
        }
        /// <summary>
        /// Used for melee attacks such as Melee Attack or Venomous skill.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="damage"></param>
        /// <returns></returns>
        private IEnumerator MeleeSequenceCoroutine(GameObject attacker, GameObject target, int damage)
        {
            // Tween duration and wait share this value so each step ends before the next begins.
            float time = 0.15f;
            Vector3 targetPosition = target.transform.position;
            //This attack might cause joint attacks, so we have to animate again and again with
            //same script.
            this.iTweenHelper.MeleeAttackAnim(attacker, target, time);
            yield return new WaitForSeconds(time);
            //Display damage on hud
            this.hudManager.ShowDamage(damage, targetPosition);
            //Receive damage and animate receiving damage
            BasicUnit targetScript = target.GetComponent<BasicUnit>();
            if (damage > 0)
            {
                yield return this.StartCoroutine(targetScript.ApplyDamageCoroutine(damage, ReceiveDamageAnimations.squeeze));
            }
            this.iTweenHelper.RemoveMeleeRotationAnim(attacker, time);
            yield return new WaitForSeconds(time);
        }

        /// <summary>
        /// Used for ranged attacks such as 'Acid Spit'. Usually works like melee if the enemy is too close
        /// </summary>
        /// <param name="target"></param>
        /// <param name="damage"></param>
        /// <returns></returns>
        private IEnumerator RangedSequenceCoroutine(GameObject attacker, GameObject target, int damage)
        {
            //RangedSequence animations are not implemented yet
            if (Pathfinding.IsAdjacent(attacker.GetComponent<BasicUnit>().position, target.GetComponent<BasicUnit>().position))
            {
                yield return StartCoroutine(MeleeSequenceCoroutine(attacker, target, damage));
            }
            else
            {
                yield return StartCoroutine(MeleeSequenceCoroutine(attacker, target, damage));
            }
        }

        /// <summary>
        /// Used by the Barrage skill.
        /// </summary>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <returns></returns>
        private IEnumerator BarrageSequenceCoroutine(GameObject attacker, List<GameObject> targets)
        {
            float time = 0.25f;
            //This attack might cause joint attacks, so we have to animate again and again with
            //same script.
            this.iTweenHelper.MeleeAttackAnim(attacker, targets[0], time);
            yield return new WaitForSeconds(time);
            //Receive damage and animate receiving damage
            List<Coroutine> damages = new List<Coroutine>();
            foreach (BasicUnit targetScript in targets.Select(x => x.GetComponent<BasicUnit>()).ToList())
            {
                var damage = this.CalculatePhysicalDamage(targetScript, Stats.physicalAttack, 10, 15);
                //Display damage on hud
                this.hudManager.ShowDamage(damage, targetScript.transform.position);
                // All Barrage targets take damage at the same time while the attacker's animation
                // goes on; the sequence ends once every one of them is done.
                damages.Add(this.StartCoroutine(targetScript.ApplyDamageCoroutine(damage, ReceiveDamageAnimations.squeeze)));
            }
            //Shaky cam easter egg
            iTween.ShakePosition(CameraManager.Instance.MainCamera.gameObject, iTween.Hash("x", 0.2f, "y", 0.3f, "time", 0.9f));
            this.iTweenHelper.RemoveMeleeRotationAnim(attacker, time);
            yield return new WaitForSeconds(time);
            foreach (Coroutine damage in damages)
            {
                yield return damage;
            }
        }

        /// <summary>
        /// Used for melee moving attacks such as Drill moving and smashing a specific target enemy
        /// </summary>
        /// <param name="target"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        private IEnumerator ChargeSequenceCoroutine(GameObject attacker, GameObject target, Orientation movingTowards, bool targetCanBeMoved,int distance=1)
        {
            float time = 0.1f;

            //Execute rabbling up animation
            this.iTweenHelper.ChargeAttackAnim(attacker, target, time);
            yield return new WaitForSeconds(time);
            BasicUnit targetScript = target.GetComponent<BasicUnit>();
            Queue<Point> targetMovement = new Queue<Point>();
            //Move the attacker next to the target, on the side it is charging from
            if (movingTowards == Orientation.north)
            {
                // The attacker stops `distance` tiles short of the target on the side it comes
                // from. North means the target is at higher y.
                targetMovement.Enqueue(new Point(targetScript.position.x, targetScript.position.y - distance));
            }
            else if (movingTowards == Orientation.east)
            {
                targetMovement.Enqueue(new Point(targetScript.position.x - distance, targetScript.position.y));
            }
            else if (movingTowards == Orientation.south)
            {
                targetMovement.Enqueue(new Point(targetScript.position.x, targetScript.position.y + distance));
            }
            else
            {
                targetMovement.Enqueue(new Point(targetScript.position.x + distance, targetScript.position.y));
            }
            // The attacker's own MovePathCoroutine runs here, which also updates UnitsInfo and
            // rechecks warstreams at the arrival tile.
            yield return StartCoroutine(MovePathCoroutine(targetMovement));

            //Shaky cam easter egg
            iTween.ShakePosition(CameraManager.Instance.MainCamera.gameObject, iTween.Hash("x", 0.2f, "y", 0.1f, "time", 0.6f));
            this.iTweenHelper.RemoveMeleeRotationAnim(attacker, time);
            int damage = this.CalculatePhysicalDamage(targetScript, Stats.physicalAttack, 10, 15);
            //Display damage on hud
            this.hudManager.ShowDamage(damage, target.transform.position);
            //Try to move the unit
            if (targetCanBeMoved)
            {
                Queue<Point> queue = new Queue<Point>();
                //Enqueue destiny based on caster orientation
                if (movingTowards == Orientation.north)
                {
                    queue.Enqueue(new Point(targetScript.position.x, targetScript.position.y + distance));
                }
                else if (movingTowards == Orientation.east)
                {
                    queue.Enqueue(new Point(targetScript.position.x + distance, targetScript.position.y));
                }
                else if (movingTowards == Orientation.south)
                {
                    queue.Enqueue(new Point(targetScript.position.x, targetScript.position.y - distance));
                }
                else
                {
                    queue.Enqueue(new Point(targetScript.position.x - distance, targetScript.position.y));
                }
                // The pushed target moves before damage is applied, so its UnitsInfo cell is
                // updated first. The destination must be inside the level arrays.
                yield return StartCoroutine(targetScript.MovePathCoroutine(queue));
            }
            yield return this.StartCoroutine(targetScript.ApplyDamageCoroutine(damage, ReceiveDamageAnimations.shove));
            yield return new WaitForSeconds(time);
        }

        /// <summary>
        /// Creates a laser beams which goes through enemies in a certain direction with different intensity
        /// </summary>
        /// <param name="area"></param>
        /// <param name="attacker"></param>
        /// <param name="targets"></param>
        /// <returns></returns>
        private IEnumerator LaserCannonSequenceCoroutine(IDynamicArea area, GameObject attacker, List<GameObject> targets)
        {
            float time = 0.25f;

            //Create laser, set spawn point to be on the same place as the caster
            var laser = Instantiate(Resources.Load<GameObject>("Prefabs/Fx/LaserBeam"));
            laser.transform.SetParent(attacker.transform);
            laser.transform.position = (Vector3)((Vector2)attacker.transform.position + attacker.GetComponent<BoxCollider2D>().offset);
            LaserBeam laserScript = laser.GetComponent<LaserBeam>();
            laserScript.Orientation = area.Orientation;
            //Set lazer max length to be the farthest tile of the area in that direction
            if (area.Orientation == Orientation.north)
            {
                // MaxLength is set to the far tile in the beam's direction: the highest y or x for
                // north and east, the lowest for south and west.
                laserScript.MaxLength = area.Tiles.OrderBy(p => p.y).Select(v => new Vector2(v.x, v.y)).Last();
                // Targets are sorted nearest-first along the beam so that index i matches the
                // pierce falloff above.
                targets = targets.OrderBy(t => t.GetComponent<BasicUnit>().position.y).ToList();
            }
            else if (area.Orientation == Orientation.south)
            {
                laserScript.MaxLength = area.Tiles.OrderBy(p => p.y).Select(v => new Vector2(v.x, v.y)).First();
                targets = targets.OrderByDescending(t => t.GetComponent<BasicUnit>().position.y).ToList();
            }
            else if (area.Orientation == Orientation.east)
            {
                laserScript.MaxLength = area.Tiles.OrderBy(p => p.x).Select(v => new Vector2(v.x, v.y)).Last();
                targets = targets.OrderBy(t => t.GetComponent<BasicUnit>().position.x).ToList();
            }
            else if (area.Orientation == Orientation.west)
            {
                laserScript.MaxLength = area.Tiles.OrderBy(p => p.x).Select(v => new Vector2(v.x, v.y)).First();
                targets = targets.OrderByDescending(t => t.GetComponent<BasicUnit>().position.x).ToList();
            }
            laser.SetActive(true);

            yield return new WaitForSeconds(time);

            //Damage units
            float piercingFactor = 0.7f;
            for (int i = 0; i < targets.Count; i++)
            {
                BasicUnit targetScript = targets[i].GetComponent<BasicUnit>();
                var targetEvasionRate = gameManager.Level.TerrainInfo[targetScript.position.x, targetScript.position.y].evasionRate;
                int targetDamage = this.CalculatePhysicalDamage(targetScript, Stats.physicalAttack, 15, 20, targetEvasionRate);
                // The division is in floats and the result is rounded. Each later target in beam
                // order takes less. Example: 20 damage gives 20, 12 (20 / 1.7) and 8 (20 / 2.4) for
                // the first three.
                int affectedDamage = (int)Math.Round(targetDamage / (1 + (i * piercingFactor)));
                //Display damage on hud
                hudManager.ShowDamage(affectedDamage, targetScript.transform.position);
                if (affectedDamage > 0)
                {
                    yield return StartCoroutine(targets[i].GetComponent<BasicUnit>().ApplyDamageCoroutine(affectedDamage, ReceiveDamageAnimations.squeeze));
                }
            }
        }

        /// <summary>
        /// Creates an explosion on affected area.
        /// </summary>
        /// <param name="area"></param>
        /// <returns></returns>
        private IEnumerator GrenadeSequenceCoroutine(IDynamicArea area)
        {
            var damageValue = 30;
            var targetEvasionRate = 3;
            var criticalChance = 25;
            var allTargets = area.Targets;
            List<Coroutine> damages = new List<Coroutine>();
            for (int i = 0; i < allTargets.Count; i++)
            {
                var unit = allTargets[i].GetComponent<BasicUnit>();
                var terrainEvasionRate = gameManager.Level.TerrainInfo[unit.position.x, unit.position.y].evasionRate;
                // Only the terrain evasion is passed here; the local targetEvasionRate of 3 and
                // damageValue are never read by CalculatePhysicalDamage, which uses
                // Stats.physicalAttack.
                var damage = this.CalculatePhysicalDamage(unit, damageValue, criticalChance, 40, terrainEvasionRate);
                hudManager.ShowDamage(damage, unit.transform.position);
                if (damage > 0)
                {
                    // Every target animates at once; the sequence ends once all of them are done.
                    damages.Add(StartCoroutine(unit.GetComponent<BasicUnit>().ApplyDamageCoroutine(damage, ReceiveDamageAnimations.squeeze)));
                }
            }
            foreach (Coroutine damage in damages)
            {
                yield return damage;
            }
        }

        /// <summary>
        /// Returns unit to its natural state
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private IEnumerator RemoveMeleeRotationCoroutine(GameObject obj)
        {
            float time = 0.25f;
            this.iTweenHelper.RemoveMeleeRotationAnim(obj, time);
            yield return new WaitForSeconds(time);
        }
        IEnumerator FadeOutCoroutine(GameObject obj)
        {
            float time = 0.6f;
            this.iTweenHelper.FadeOutAnim(obj, time);
            yield return new WaitForSeconds(time);
        }
        IEnumerator TurnUpsideDownCoroutine(GameObject obj)
        {
            float time = 0.2f;
            this.iTweenHelper.TurnUpsideDownAnim(obj, time);
            yield return new WaitForSeconds(time);
        }
        IEnumerator SqueezeCoroutine(GameObject obj)
        {
            float time = 0.2f;
            this.iTweenHelper.SqueezeAnim(obj, time);
            yield return new WaitForSeconds(time);
        }
        IEnumerator DeSqueezeCoroutine(GameObject obj)
        {
            float time = 0.25f;
            this.iTweenHelper.DeSqueezeAnim(obj, time);
            yield return new WaitForSeconds(time);
        }
        IEnumerator ShoveCoroutine(GameObject obj)
        {
            float time = 0.4f;
            this.iTweenHelper.ShoveAnim(obj, time);
            yield return new WaitForSeconds(time);
        }
        IEnumerator DeShoveCoroutine(GameObject obj)
        {
            float time = 0.2f;
            this.iTweenHelper.DeShoveAnim(obj, time);
            yield return new WaitForSeconds(time);
        }
        #endregion
    }
}
