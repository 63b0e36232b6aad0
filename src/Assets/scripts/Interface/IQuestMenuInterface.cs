/*
 * Quest menu contract: initialization plus checks for retiring and cancelling retirement.
 */
using UnityEngine;

public interface IQuestMenu {

    void Init();
    bool CheckRetired();
    bool CheckCancelRetired();
}
