/*
 * Tracks a set of enemies, each with a remaining turn count, and destroys its own game object once
 * the set is empty. Register adds enemies, and ProgressAttackTurn subtracts turns and unregisters
 * any enemy that reaches zero or below. When Unregister empties the set, it marks the object
 * ended, clears the map manager's reference and the saved entry, and then destroys itself, either
 * after the "Out" animation or at once. Save and Load convert the dictionary to and from parallel
 * arrays. Initialize must run first, because it caches the animator and the "Voice" child and
 * hooks the pause handler that runs CheckTargets.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPCMapObject : MonoBehaviour {
    private Animator m_animator = null;
    private Transform m_cachedTransform = null;
    public Transform CachedTransform { get { return m_cachedTransform; } }

    /// <summary>
    /// Maps each registered enemy to its remaining turn count.
    /// </summary>
    private Dictionary<Enemy, int> m_targetList = new Dictionary<Enemy, int>();

    private Transform m_voiceObj = null;

    /// <summary>
    /// Set once in Unregister, so the end sequence runs only a single time even if more enemies are
    /// removed later.
    /// </summary>
    private bool m_isEnd = false;
    public bool IsEnd {
        get { return m_isEnd; }
    }

    private int m_supporterIndex = 0;

    public void Initialize(int supporterIndex) {
        m_animator = GetComponent<Animator>();
        m_cachedTransform = transform;

        m_supporterIndex = supporterIndex;

        m_voiceObj = Utils.TransformFind(m_cachedTransform, "Voice");

        EL_Singleton<PlayersStatus>.I.AddOnPauseHandler(OnPause);
    }

    public void Register(Enemy target, int slowlyTurn) {
        // A duplicate Register keeps the existing count and ignores the new one.
        if (!m_targetList.ContainsKey(target)) {
            m_targetList.Add(target, slowlyTurn);
        }
    }

    public void Unregister(Enemy target, bool isPlayAnimation = true) {
        m_targetList.Remove(target);

        // The check runs even when the removed enemy was not registered, so Unregister on an
        // already empty, not yet ended object also starts the end sequence.
        if (m_targetList.Count <= 0) {
            if (!m_isEnd) {
                m_isEnd = true;
                // Nulling this reference stops CheckTargets from reaching the object, and Clear
                // removes the saved entry so Load will not recreate it.
                EL_Singleton<QuestManager>.I.MapManager.CPCMapObj = null;
                LSCPCMapObjectManager.Clear();

                if (isPlayAnimation) {
                    // Destruction waits for the completion callback of "Out", but IsEnd is already
                    // true during that time.
                    Utils.PlayAnimator(m_animator, "Out", () => {
                        Destroy(this.gameObject);
                    }, 0);
                } else {
                    Destroy(this.gameObject);
                }
            }
        }
    }

    public void ProgressAttackTurn(Enemy target, int num) {
        if (m_targetList.ContainsKey(target)) {
            // Example: a count of 3 with num 2 leaves 1, so the enemy stays; a second num 2 gives
            // -1, and the enemy is unregistered with animation.
            m_targetList[target] -= num;
            if (m_targetList[target] <= 0) {
                Unregister(target, true);
            }
        }
    }

    public LSCPCMapObject Save() {
        var saveObj = new LSCPCMapObject();
        var enemyCount = m_targetList.Count;
        saveObj.enemyIndex = new int[enemyCount];
        saveObj.slowryCount = new int[enemyCount];

        int count = 0;
        EnemyManager enemyManager = EnemyManager.GetInstance();
        // Entries are written at the same position, so enemyIndex[i] and slowryCount[i] describe
        // one enemy, in dictionary enumeration order.
        foreach (KeyValuePair<Enemy, int> pair in m_targetList) {
            saveObj.enemyIndex[count] = enemyManager.FindEnemyIndex(pair.Key);
            saveObj.slowryCount[count] = pair.Value;
            ++count;
        }

        saveObj.supporterIndex = m_supporterIndex;

        return saveObj;
    }

    public void Load(LSCPCMapObject lsMapObj) {
        EnemyManager enemyManager = EnemyManager.GetInstance();
        // Both arrays are read with the same index, and each stored index is looked up directly in
        // enemys.
        for (int i = 0, imax = lsMapObj.enemyIndex.Length; i < imax; ++i) {
            Register(enemyManager.enemys[lsMapObj.enemyIndex[i]], lsMapObj.slowryCount[i]);
        }

        // A restored object jumps straight to "Loop" and drops its "Voice" child.
        Utils.PlayAnimator(m_animator, "Loop", null, 0);

        DestroyVoice();
    }

    public void DestroyVoice() {
        Utils.SafeDestroyGeneric(ref m_voiceObj);
    }

    private void OnDestroy() {
        if (GameManager.IsValid()) {
            // Only a software reset clears the map reference and the saved entry here; other
            // destructions leave them as they are.
            if (GameManager.I.GetNextScene() == GameManager.SceneState.SOFTWARE_RESET || GameManager.I.GetCurrentScene() == GameManager.SceneState.SOFTWARE_RESET) {
                if (QuestManager.IsValid()) {
                    QuestManager.I.MapManager.CPCMapObj = null;
                }

                LSCPCMapObjectManager.Clear();
            }
        }
    }

    private void OnPause() {
        CheckTargets();
    }

    public static void CheckTargets() {
        if (!QuestManager.IsValid()) {
            return;
        }

        QuestManager questManager = QuestManager.GetInstance();
        if (questManager.MapManager == null) {
            return;
        }
            

        CPCMapObject mapObj = questManager.MapManager.CPCMapObj;
        if (mapObj != null) {
            if (EnemyManager.IsValid()) {
                var enemyList = EnemyManager.I.enemys;
                var enemyCount = enemyList.Length;
                for (int index = 0; index < enemyCount; ++index) {
                    var enemy = enemyList[index];
                    // Dead enemies are removed without animation; a dead enemy that was never
                    // registered is a no-op for Remove.
                    if (enemy.IsDead()) {
                        mapObj.Unregister(enemy, false);
                        if (mapObj.IsEnd) {
                            // 終了処理が完了した
                            return;
                        }
                    }
                }
            }
        }
    }
}
