/*
 * Shows the deck selector and waits on the data holder. GetNextState checks it on each call: once
 * a deck number is set, the state moves to the quest check. When both the selected room info and
 * the enemy ID have been cleared, it goes back.
 */
using UnityEngine;

public class RaidAreaSelectDeck : AreaState
{
    public RaidAreaSelectDeck()
    {
    }


    /*
     * ■ Enter
     */
    public override void Enter(RaidAreaManager manager) 
    {
        base.Enter(manager);

        // デッキ選択画面起動
        Object raidAreaDeckSelectorPrefab = Resources.Load( "Prefabs/Area/Raid/RaidAreaDeckSelector" );
        GameObject raidAreaDeckSelector = (GameObject)Object.Instantiate( raidAreaDeckSelectorPrefab );
        RaidAreaDeckSelector script = raidAreaDeckSelector.GetComponent<RaidAreaDeckSelector>();
        script.transform.SetParent( EL_Singleton<RaidAreaUIController>.I.transform, false );
        EL_Singleton<RaidAreaUIController>.I.RegisterUI( script );

        script.Initialize();
    }


    /*
     * ■ GetNextState
     */
    public override System.Type GetNextState() 
    {
        // Cancel is checked before the deck choice. It returns to room selection only when a room
        // list exists and the user is not the room maker, and to level selection otherwise.
        if ( EL_Singleton<RaidAreaDataHolder>.I.SelectRoomInfo == null && EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId == 0 )
        {
            EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaJoinRoomDialog>();
            // デッキをキャンセルしたら、切断する(ルームを作成していたかもしれないので)
            m_Manager.DestroyWebSocket();

            if ( EL_Singleton<RaidAreaDataHolder>.I.RoomListData != null && EL_Singleton<RaidAreaDataHolder>.I.IsRoomMaker == false)
            {
                return typeof ( RaidAreaSelectRoom );
            }

            return typeof ( RaidAreaSelectLevel );
        }

        if ( EL_Singleton<RaidAreaDataHolder>.I.SelectDeckNo >= 0 )
        {
            EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaJoinRoomDialog>();
            return typeof ( RaidAreaQuestCheck );
        }

        return this.GetType();
    }

    
    /*
     * ■ Exit
     */
    public override void Exit() 
    {
        EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaDeckSelector>();
    }
}
