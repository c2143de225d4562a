/*
 * Manages the enemies of one area: it hands them patrol targets, respawns dead or missing ones at
 * random NavMesh points, and disables or pauses them by their distance to the player. Awake takes
 * the child EnemyControls as the starting set. Start, if the zone runs at all, hooks their deaths,
 * configures their EnemyPatrol, queues spawns for free slots, and starts the respawn coroutine and
 * a once-per-second visibility check. Dead enemies enter a FIFO queue whose timers Update counts
 * down, and RespawnEnemy replaces the head once its time is up. The GUI pause listener stops and
 * restarts the respawn coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System.Linq;
using Random = UnityEngine.Random;

namespace OffroadSurvival
{
    public class EnemyPatrolZone : MonoBehaviour, IGUIGlobalListener
    {
        /// <summary>
        /// Distances are kept squared so they compare against SqrMagnitude without a square root.
        /// 2500 stands for 50 units, where enemies pause, and 6400 for 80 units, where they are
        /// disabled.
        /// </summary>
        private const float PAUSE_DISTANCE_SQR = 50f*50f;
        private const float DEACTIVATE_DISTANCE_SQR = 80f*80f;
        private const bool  IS_DEACTIVATE_ENEMIES = true;

        [SerializeField] private float patrolRadius = default;
        [SerializeField] private Transform[] patrolPoints = default;
        [SerializeField] private GameObject[] enemyPrefabs = default;
        [SerializeField] private int maxCountEnemies = default;
        /// <summary>
        /// In minutes; OnEnemyDeath converts it to seconds.
        /// </summary>
        [SerializeField] private float respawnIntervalMin = default;
        [SerializeField] private float spawnEnemyChance = default;
        [SerializeField] private bool respawnEnabled = true;

        private List<EnemyControl> currentEnemies = new List<EnemyControl>();
        private Queue<ApplicantForRespawn> enemiesToRespawn = new Queue<ApplicantForRespawn>();

        /// <summary>
        /// The point lies inside a sphere, so its height differs from the zone's by up to
        /// patrolRadius. It is neither projected to the ground nor checked against the NavMesh.
        /// </summary>
        public Vector3 FoundRandomPoint()
        {
            Vector3 point = Random.insideUnitSphere * patrolRadius;
            point += transform.position;

            return point;
        }

        /// <summary>
        /// Gives the position of patrol point index and returns the index to visit next, walking
        /// the points back and forth. Out-of-range indices bounce: with 3 points, index 3 yields
        /// point 1, sets patrolForward to false and returns 0. Index -1 yields point 1, sets it to
        /// true and returns 2. With one point the direction flips on each call, and with none the
        /// zone's own position is returned.
        /// </summary>
        public int GetPatrolPoint(int index, ref bool patrolForward, out Vector3 patrolPoint)
        {
            if (index < patrolPoints.Length && index >= 0)
            {
                patrolPoint = patrolPoints[index].position;
            }
            else if (index < 0 && patrolPoints.Length > 1)
            {
                index = 1;
                patrolPoint = patrolPoints[index].position;
                patrolForward = true;
            }
            else if (index >= patrolPoints.Length && patrolPoints.Length > 1)
            {
                index = patrolPoints.Length - 2;
                patrolPoint = patrolPoints[index].position;
                patrolForward = false;
            }
            else if (patrolPoints.Length == 1)
            {
                index = 0;
                patrolPoint = patrolPoints[index].position;
                patrolForward = !patrolForward;
            }
            else
            {
                patrolPoint = transform.position;
            }

            return index + (patrolForward ? 1 : -1);
        }

        /// <summary>
        /// Tries up to six random spots, each lifted 50 units above a point in the patrol sphere
        /// and cast straight down 100 units. The first hit within 0.5 units of the NavMesh (area
        /// mask 1) is returned. If all six fail, it returns false with Vector3.zero.
        /// </summary>
        public bool FoundRandomPointWithNavmesh(out Vector3 resultPoint)
        {
            int attempts = 0;
            while (true)
            {
                Vector3 point = Random.insideUnitSphere * patrolRadius;
                point += transform.position;
                point.y += 50f;

                Vector3 linePoint = point;
                linePoint.y -= 100f;

                if (Physics.Linecast(point, linePoint, out RaycastHit hit))
                {
                    if (NavMesh.SamplePosition(hit.point, out NavMeshHit navMesh, 0.5f, 1))
                    {
                        resultPoint = navMesh.position;
                        return true;
                    }
                }

                attempts++;
                if (attempts > 5)
                {
                    break;
                }
            }

            resultPoint = Vector3.zero;
            return false;
        }

        private void Awake()
        {
            EnemyControl[] childEnemies = GetComponentsInChildren<EnemyControl>();
            currentEnemies = childEnemies.ToList();

            foreach (EnemyControl enemyControl in currentEnemies)
            {
                enemyControl.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            // The zone runs with the chance spawnEnemyChance. When skipped it gets no death hooks,
            // respawns or visibility updates, and its enemies stay inactive.
            if (Random.value > spawnEnemyChance)
                return;

            foreach (EnemyControl enemyControl in currentEnemies)
            {
                enemyControl.AddDeathEvent(OnEnemyDeath);

                var enemyPatrol = enemyControl.GetComponent<EnemyPatrol>();

                enemyPatrol.PatrolZone = this;

                if (patrolPoints.Length > 0)
                {
                    enemyPatrol.IsPatrolByPoints = true;
                    enemyPatrol.NextPatrolIndex = Random.Range(0, patrolPoints.Length);
                    enemyPatrol.IsPatrolForward = Random.value <= 0.5f;
                }

                enemyControl.gameObject.SetActive(false);
            }

            if (respawnEnabled)
            {
                // Free slots are queued as applicants with no enemy and zero time, so the
                // coroutine spawns them on its first passes. Example: maxCountEnemies 5 with 2
                // placed children queues 3.
                if (currentEnemies.Count < maxCountEnemies)
                {
                    int count = maxCountEnemies - currentEnemies.Count;
                    for (int i = 0; i < count; i++)
                    {
                        enemiesToRespawn.Enqueue(new ApplicantForRespawn()
                                                 {
                                                         enemy = null,
                                                         timeForRespawn = 0
                                                 });
                    }
                }

                StartCoroutine(RespawnEnemy());
            }

            StartCoroutine(AddListenerNextFrame());
            // The visibility check starts immediately and keeps running even when respawnEnabled
            // is false.
            InvokeRepeating(nameof(UpdateEnemiesVisibility), 0, 1);
        }

        private IEnumerator AddListenerNextFrame()
        {
            yield return null;
            GUIController.Instance.AddGlobalListener(this);
        }

        private void Update()
        {
            if (!GUIController.Instance.IsGamePaused)
            {
                // All queued timers run down together, and only while the game is not paused.
                // Setting timeForRespawn on the foreach variable compiles only because
                // ApplicantForRespawn is a reference type, so the queued objects themselves
                // change.
                foreach (ApplicantForRespawn applicant in enemiesToRespawn)
                {
                    applicant.timeForRespawn -= Time.deltaTime;
                }
            }
        }

        private void OnEnemyDeath(EnemyControl deadEnemy)
        {
            if (respawnEnabled)
            {
                // Example: respawnIntervalMin 2 gives a wait of 120 seconds. The dead enemy stays
                // in currentEnemies until RespawnEnemy removes its corpse.
                enemiesToRespawn.Enqueue(new ApplicantForRespawn()
                                         {
                                                 enemy = deadEnemy,
                                                 timeForRespawn = respawnIntervalMin * 60
                                         });
            }
            else
            {
                // Without respawning, the dead enemy just leaves the list, so the visibility check
                // stops handling it.
                currentEnemies.Remove(deadEnemy);
            }
        }

        private IEnumerator RespawnEnemy()
        {
            while (true)
            {
                // Only the head of the queue is checked, at random intervals of 0.5 to 2 seconds,
                // so at most one enemy spawns per pass.
                yield return new WaitForSeconds(Random.Range(0.5f, 2f));

                //take the first enemy waiting for respawn
                if (enemiesToRespawn.Count > 0)
                {
                    ApplicantForRespawn applicant = enemiesToRespawn.Peek();

                    //if its respawn time has come
                    if (applicant.timeForRespawn <= 0.00001f)
                    {
                        // The corpse is removed even when no spawn point is found below. The
                        // applicant then stays queued, and the search repeats on a later pass.
                        if (applicant.enemy != null)
                        {
                            applicant.enemy.DestroyCorpse();
                            currentEnemies.Remove(applicant.enemy);
                        }

                        //spawn new enemy on random point
                        if (FoundRandomPointWithNavmesh(out Vector3 point) && enemyPrefabs.Length > 0)
                        {
                            int index = Random.Range(0, enemyPrefabs.Length);
                            GameObject enemyPrefab = enemyPrefabs[index];
                            GameObject newEnemy = Instantiate(enemyPrefab);
                            // Parenting with worldPositionStays false keeps the prefab's local
                            // pose under the zone before the world position is set. Warp then
                            // places the NavMeshAgent at that point, since the agent keeps its own
                            // position on the NavMesh.
                            newEnemy.transform.SetParent(transform, false);
                            newEnemy.transform.position = point;
                            newEnemy.GetComponent<NavMeshAgent>().Warp(newEnemy.transform.position);

                            var enemyControl = newEnemy.GetComponent<EnemyControl>();
                            enemyControl.AddDeathEvent(OnEnemyDeath);

                            var enemyPatrol = newEnemy.GetComponent<EnemyPatrol>();
                            enemyPatrol.PatrolZone = this;

                            if (patrolPoints.Length > 0)
                            {
                                enemyPatrol.IsPatrolByPoints = true;
                                enemyPatrol.NextPatrolIndex = Random.Range(0, patrolPoints.Length);
                                enemyPatrol.IsPatrolForward = Random.value <= 0.5f;
                            }

                            currentEnemies.Add(enemyControl);

                            enemiesToRespawn.Dequeue();

                            // A spawn beyond the disable distance starts inactive.
                            // UpdateEnemiesVisibility enables it once the player comes within 80
                            // units.
                            Vector3 playerPos = LevelManager.Instance.CurrentLevel.PlayerTransform.position;
                            float distanceSqr = Vector3.SqrMagnitude(playerPos - enemyControl.transform.position);
                            if(distanceSqr > DEACTIVATE_DISTANCE_SQR)
                                enemyControl.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the respawn coroutine while paused. OnResumeGame starts a fresh one, whose first
        /// wait again lasts 0.5 to 2 seconds.
        /// </summary>
        public void OnPausedGame()
        {
            if(gameObject.activeInHierarchy)
                StopAllCoroutines();
        }

        public void OnResumeGame()
        {
            if(gameObject.activeInHierarchy)
                StartCoroutine(RespawnEnemy());
        }

        /// <summary>
        /// Sorts each enemy into a distance band. Beyond 80 units, an active enemy is disabled and
        /// reported to the battle manager as run away. Between 50 and 80 it is paused once and
        /// reported the same way. Under 50 a paused enemy resumes, unless the game itself is
        /// paused. An inactive enemy within 80 is enabled again. Example: at 60 units the squared
        /// distance 3600 exceeds 2500 but not 6400, so the enemy is paused.
        /// </summary>
        private void UpdateEnemiesVisibility()
        {
            if(LevelManager.Instance.CurrentLevel == null ||
               LevelManager.Instance.CurrentLevel.PlayerTransform == null)
                    return;

            Vector3 playerPos = LevelManager.Instance.CurrentLevel.PlayerTransform.position;

            foreach (EnemyControl enemyControl in currentEnemies)
            {
                float distSqr = Vector3.SqrMagnitude(playerPos - enemyControl.transform.position);

                if (enemyControl.gameObject.activeSelf)
                {
                    if (distSqr > DEACTIVATE_DISTANCE_SQR)
                    {
                        enemyControl.gameObject.SetActive(false);
                        LevelManager.Instance.CurrentLevel.BattleManager.LeftEnemyFromBattle(enemyControl, LeftEnemyReason.RunAway);
                    }
                    else if (!enemyControl.IsPaused && distSqr > PAUSE_DISTANCE_SQR)
                    {
                        enemyControl.OnPausedGame();
                        LevelManager.Instance.CurrentLevel.BattleManager.LeftEnemyFromBattle(enemyControl, LeftEnemyReason.RunAway);
                    }
                    else if(enemyControl.IsPaused && distSqr < PAUSE_DISTANCE_SQR && !GUIController.Instance.IsGamePaused)
                    {
                        enemyControl.OnResumeGame();
                    }
                }
                else if (distSqr < DEACTIVATE_DISTANCE_SQR)
                {
                    enemyControl.gameObject.SetActive(true);
                }
            }
        }
    }
}
