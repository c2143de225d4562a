/*
 * Runs one enemy. It gathers the enemy's EnemyState components into a table keyed by state type,
 * keeps them inactive and starts the enemy in Patrol. State switches are deferred by one frame and
 * announced to change-state listeners, which here update battle membership, the health bar and
 * aggro sounds. Health changes arrive from ParametersSystem and trigger Death at zero. Death stops
 * every state, reveals the loot and leaves the battle, and the corpse is destroyed after a delay.
 * The class also handles stuns from rams and pauses from the GUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OffroadSurvival;
using UnityEngine.Analytics;

namespace OffroadSurvival {
    public class EnemyControl : MonoBehaviour, IDamageReceiver, IParametersListener, IGUIGlobalListener, IContainerListener, IItemsParentObject
    {
        /// <summary>
        /// Seconds of summed frame time that a corpse stays before Update destroys it.
        /// </summary>
        private const float TIME_TO_CORPSE_HIDE = 180f;

        [SerializeField]
        private Sprite avatar;

        [SerializeField]
        private GUIEnemiesBar3D healthBar;

        [SerializeField]
        private bool neutralNpc;

        [SerializeField]
        private LootGenerator lootGenerator;

        [SerializeField]
        private ParticleSystem bloodEffect;

        [SerializeField]
        private float ramStunDuration;

        [SerializeField]
        private bool immortal;

        [SerializeField]
        private bool isAutoDestroyCorpse = true;

        private EnemyAnimationControl animControl;
        private EnemyMoveControl moveControl;
        private ParametersSystem paramSystem;
        private EnemySounds sounds;

        /// <summary>
        /// Filled once in Awake; FoundState returns null for a type that has no component.
        /// </summary>
        private Dictionary<EnemyStateType, EnemyState> states;
        private EnemyState currentState;

        private bool isDead;

        private Action<IDamageReceiver> onDamageReceiverDeactivate;
        private Action<EnemyControl> onDeath;
        private Action<EnemyControl> onRobbed;

        /// <summary>
        /// Counts up from zero in Update, but only after death.
        /// </summary>
        private float corpseTime;

        private bool isPaused;

        private bool isStunned;
        private float stunTime;


        /// <summary>
        /// Called with (old, new) before the switch happens; EnablePatrol also sends (Patrol,
        /// Patrol).
        /// </summary>
        private Action<EnemyStateType, EnemyStateType> onChangeState;

        public bool IsActived { get { return !isDead; } }
        public Transform TargetTransform { get { return transform; } }
        public DamageReceiverTeam Team { get { return DamageReceiverTeam.Enemies; } }
        public Action<IDamageReceiver> OnDeactivated { get { return onDamageReceiverDeactivate; } set { onDamageReceiverDeactivate = value; } } 

        public bool IsPaused { get { return isPaused; } }
        public bool IsImmortal { get { return immortal; } set { immortal = value; } }

        public Sprite AvatarImage { get { return avatar; } }


        void Awake()
        {
            animControl = GetComponent<EnemyAnimationControl>();
            moveControl = GetComponent<EnemyMoveControl>();
            paramSystem = GetComponent<ParametersSystem>();
            sounds = GetComponent<EnemySounds>();

            EnemyState[] enemyStates = GetComponents<EnemyState>();
            // ToDictionary throws if two EnemyState components report the same StateType.
            states = enemyStates.ToDictionary(state => state.StateType);
            foreach (EnemyState state in enemyStates) {
                // Every state starts disabled; Start activates only Patrol.
                state.enabled = false;
            }
        }

        private EnemyState FoundState(EnemyStateType stateType) {
            EnemyState state;
            if (states.TryGetValue(stateType, out state))
                return state;
            else
                return null;
        }

        private float GetHealth() {
            Parameter paramHealth = paramSystem.FindParam(ParameterType.HealthLevel);
            if (paramHealth != null)
                return paramHealth.Current;
            else
                return 0f;
        }

        void Start()
        {
            // The listener is registered before the reset, so any notifications from the reset
            // already reach OnParamChanged.
            paramSystem.AddListener(this);
            paramSystem.ResetParams();

            GUIController.Instance.AddGlobalListener(this);

            // A neutral enemy patrols without aggro. It turns to Chase only when hit while
            // patrolling, through ReceiveDamage.
            if (neutralNpc) {
                EnemyPatrol patrolState = FoundState(EnemyStateType.Patrol) as EnemyPatrol;
                if (patrolState != null)
                    patrolState.SetAggroBehaviorState(false);
            }

            Parameter paramHealth = paramSystem.FindParam(ParameterType.HealthLevel);
            if (paramHealth != null && healthBar != null) {
                healthBar.Init(paramHealth.Max, paramHealth.Min, paramHealth.Current);
            }

            AddChangeStateEvent((oldState, newState) => {
                // Any entry into Chase raises the overlay's attack remark. Only a move from Patrol
                // to Chase also joins the battle and shows the bar with current health.
                if (newState == EnemyStateType.Chase) {
                    GUIController.Instance.FoundScreen<OverlayScreen>().RaiseEvent(RemarkEvents.Attack, -1f);
                }

                if (newState == EnemyStateType.Chase && oldState == EnemyStateType.Patrol) {
                    LevelManager.Instance.CurrentLevel.BattleManager.AddEnemyToBattle(this);
                    healthBar.UpdateValue(GetHealth());
                    healthBar.Show();
                    sounds.SetAggroState(true);
                }
                // Every entry into Patrol, including EnablePatrol's Patrol-to-Patrol report,
                // leaves the battle as RunAway and hides the bar.
                if (newState == EnemyStateType.Patrol) {
                    LevelManager.Instance.CurrentLevel.BattleManager.LeftEnemyFromBattle(this, LeftEnemyReason.RunAway);
                    healthBar.Hide();
                    sounds.SetAggroState(false);
                }
            });


            // A Patrol state component is required; without one, this line fails with a null
            // reference.
            currentState = FoundState(EnemyStateType.Patrol);
            currentState.ActivateState();

            if (lootGenerator != null) {
                // Loot stays hidden until Death turns it on. Listening on its container lets
                // OnFinishInteraction react after looting.
                lootGenerator.gameObject.SetActive(false);
                lootGenerator.LootContainer.AddContainerListener(this);
            }

            // An enemy started while the game is already paused missed the pause event, so it
            // freezes here at once.
            if (GUIController.Instance.IsGamePaused) {
                OnPausedGame();
            }
        }

        void OnDestroy()
        {
            if (lootGenerator != null && lootGenerator.LootContainer != null)
                lootGenerator.LootContainer.RemoveContainerListener(this);
        }

        void Update()
        {
			if (isDead)
            {
                corpseTime += Time.deltaTime;
                // A corpse lasts just over 180 seconds; with auto destroy off, it stays until
                // DestroyCorpse is called.
                if (isAutoDestroyCorpse && corpseTime > TIME_TO_CORPSE_HIDE)
                    DestroyCorpse();
            }
            else if (isStunned) {
                stunTime += Time.deltaTime;
                // With ramStunDuration 2, for example, the stun ends on the first frame after 2
                // seconds of accumulated time.
                if (stunTime > ramStunDuration)
                    DisableStun();
            }
        }

        public void ChangeState(EnemyStateType newStateType)
        {
            // Returns at once; the switch happens next frame, so the current state is unchanged
            // when this call returns.
            StartCoroutine(DefferChangeState(newStateType));
        }

        IEnumerator DefferChangeState(EnemyStateType newStateType) {
            // After one frame, each pending call is checked against the state that is current at
            // that moment. For example, Chase then Patrol in one frame ends in Patrol, and both
            // switches are reported.
            yield return null;
            EnemyState newState = FoundState(newStateType);
            // A missing state, or the same type as the current one, is ignored without notifying
            // listeners.
            if (newState != null && currentState != null && newStateType != currentState.StateType) {
                if (onChangeState != null)
                    onChangeState(currentState.StateType, newStateType);
                currentState.DeactivateState();
                currentState = newState;
                currentState.ActivateState();
            }
        }

        public void OnHit()
        {
            EnemyAttack attackState = FoundState(EnemyStateType.Attack) as EnemyAttack;
            if (attackState != null && attackState.CurrentTarget != null)
            {
                // Damage comes from this enemy's parameters and goes to the attack state's current
                // target. Nothing happens without an Attack state or a target.
                float damage = paramSystem.GetDamage();
                attackState.CurrentTarget.ReceiveDamage(damage);
            }
        }

        public void ReceiveDamage(float damageValue)
        {
            // Dead or immortal enemies ignore damage. Death itself follows later, through
            // OnParamChanged, when health reaches zero.
            if (!isDead && !immortal) {
                paramSystem.GiveDamage(damageValue);
                if (bloodEffect != null)
                    bloodEffect.Play();
                sounds.PlayDamageSound();

                if (neutralNpc && currentState.StateType == EnemyStateType.Patrol)
                    ChangeState(EnemyStateType.Chase);
            }
        }

        /// <summary>
        /// Hands the body to physics ahead of an expected ram. If no HardBlow stuns the enemy
        /// within half a second, the agent takes the body back.
        /// </summary>
        public void PrepareHardBlow() {
            if (!isDead && !immortal) {
                moveControl.SetPhysicControlState(true);
                StartCoroutine(DisableMissedHardBlow());
            }
        }

        private IEnumerator DisableMissedHardBlow() {
            yield return new WaitForSeconds(0.5f);
            // If a stun began within the half second, the body stays under physics, and
            // DisableStun hands it back later.
            if (!isStunned)
                moveControl.SetPhysicControlState(false);
        }

        public void HardBlow(Vector3 direction, float power, ForceMode forceMode)
        {
            if (!isDead && !immortal) {
                moveControl.RamBlow(direction, power, forceMode);
                // Each blow resets stunTime, so a second ram restarts the full stun.
                EnableStun();
            }
        }

        public void Death()
        {
            // States and movement are stopped first, so that nothing steers the body after death.
            foreach (var state in states.Values) {
                state.DeactivateState();
            }

            moveControl.DisableControl();
            animControl.ApplyDeathTrigger();

            Collider[] cols = GetComponents<Collider>();
            foreach (Collider col in cols) {
                col.enabled = false;
            }

            // The callback runs while IsActived still reads true, because isDead is set only after
            // it.
            if (onDamageReceiverDeactivate != null)
                onDamageReceiverDeactivate(this);

            isDead = true;

            // Unregistered here, so pause and resume no longer reach a dead enemy.
            GUIController.Instance.RemoveGlobalListener(this);

            if (lootGenerator != null) {
                lootGenerator.gameObject.SetActive(true);
                lootGenerator.GenerateLoot();
            }
            healthBar.Hide();

            if (onDeath != null)
                onDeath(this);

            sounds.SetAggroState(false);
            sounds.PlayDieSound();
            sounds.StopEnemySounds();

            LevelManager.Instance.CurrentLevel.BattleManager.LeftEnemyFromBattle(this, LeftEnemyReason.Death);

            // Sends a KillEnemy event carrying the GameObject's name, unless
            // GameManager.Instance.IsDebug is true.
            if(!GameManager.Instance.IsDebug)
                Analytics.CustomEvent("KillEnemy", new Dictionary<string, object>{{"enemyName", gameObject.name}});

        }

        public void EnableStun() {
            isStunned = true;
            stunTime = 0f;
            // Deactivating every state and disabling EnemyMoveControl's Update freezes the AI,
            // while RamBlow has left the body under physics.
            foreach (var state in states.Values) {
                state.DeactivateState();
            }
            moveControl.enabled = false;
            animControl.ApplyStun();
            Debug.Log("Enable stun");
        }

        public void DisableStun() {
            isStunned = false;
            // Only movement and animation are restored here; no EnemyState is activated.
            moveControl.enabled = true;
            moveControl.SetPhysicControlState(false);
            animControl.ReleaseStun();
            Debug.Log("Disable stun");
        }

        /// <summary>
        /// Called when the animator leaves the state carrying EnemyEnablePatrolState. Unless the
        /// enemy is dead, it sets Patrol directly without deactivating the current state, then
        /// reports Patrol to Patrol so listeners hide the bar and leave battle.
        /// </summary>
        public void EnablePatrol() {
            if (isDead)
                return;
            currentState = FoundState(EnemyStateType.Patrol);
            currentState.ActivateState();
            if (onChangeState != null)
                onChangeState(EnemyStateType.Patrol, EnemyStateType.Patrol);
        }

        public void DestroyCorpse()
        {
            Destroy(gameObject);
        }

        public void AddDeathEvent(Action<EnemyControl> onDeath) {
            // Delegates are combined, so a handler added twice runs twice until it is removed
            // twice.
            this.onDeath += onDeath;
        }

        public void RemoveDeathEvent(Action<EnemyControl> onDeath) {
            this.onDeath -= onDeath;
        }

        public void AddRobbedEvent(Action<EnemyControl> onRobbed) {
            this.onRobbed += onRobbed;
        }

        public void RemoveRobbedEvent(Action<EnemyControl> onRobbed) {
            this.onRobbed -= onRobbed;
        }

        public void AddChangeStateEvent(Action<EnemyStateType, EnemyStateType> onChangeState) {
            this.onChangeState += onChangeState;
        }

        public void RemoveChangeStateEvent(Action<EnemyStateType, EnemyStateType> onChangeState) {
            this.onChangeState -= onChangeState;
        }

        public void OnParamChanged(ParameterType type, float oldValue, float newValue, ChangeReason reason)
        {
            if (type == ParameterType.HealthLevel && healthBar != null)
            {
                healthBar.UpdateValue(newValue);
            }
            // Values at or below 0.00001 count as zero, so 0.000005, for example, triggers Death.
            // The isDead check prevents a second call.
            if (type == ParameterType.HealthLevel && newValue <= 0.00001f && !isDead)
            {
                Death();
            }
        }

        public void OnPausedGame()
        {
            // Inactive enemies are skipped and keep isPaused false.
            if (gameObject.activeInHierarchy) {
                GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
                foreach (var state in states.Values) {
                    state.DeactivateState();
                }
                moveControl.enabled = false;
                animControl.StopAnimations();
                isPaused = true;
            }
        }

        public void OnResumeGame()
		{
            // Dead enemies stay frozen; otherwise the state that was current at pause time is
            // reactivated.
            if (gameObject.activeInHierarchy && !isDead) {
                moveControl.enabled = true;
                animControl.ResumeAnimations();
                currentState.ActivateState();
                isPaused = false;
            }
        }

        public void OnItemRemove(Item item)
        {

        }

        public void OnItemAdded(Item item, int count)
        {

        }

        public void OnFinishInteraction()
        {
            // Only an emptied container removes the loot object and reports the enemy as robbed;
            // otherwise the loot stays for another visit.
            if (lootGenerator.LootContainer.IsEmpty()) {
                Destroy(lootGenerator.gameObject);
                if (onRobbed != null)
                    onRobbed(this);
            }
        }
    }
}
