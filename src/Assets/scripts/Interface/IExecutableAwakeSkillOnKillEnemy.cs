/*
 * Awake skill run on enemy kill, with executability checks and executor.
 */
using UnityEngine;

public interface IExecutableAwakeSkillOnKillEnemy {
    void Execute();
    bool IsExecutable();
    bool IsProcess();
    void SetExecutor(ActionAwakeSkillExecutor<IExecutableAwakeSkillOnKillEnemy> executor);
}
