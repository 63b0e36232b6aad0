/*
 * Declares a receiver that is handed quest event data notifications.
 */
using UnityEngine;

public interface IQuestEventReciever {

    void RecieveNotification( EventData data );
}
