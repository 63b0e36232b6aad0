/*
 * Shows the level list for the selected boss and routes on data holder values. A zero boss ID
 * returns to RaidAreaStart, missing boss info loads quest data first, and a positive enemy ID
 * moves on to deck selection.
 */
using UnityEngine;

public class RaidAreaSelectLevel : AreaState
{
    public RaidAreaSelectLevel()
    {
    }

    
    /*
     * ■ Enter
     */
    public override void Enter(RaidAreaManager manager) 
    {
        base.Enter(manager);

        // UIがなければ
        if ( !EL_Singleton<RaidAreaUIController>.I.HasUIThisType( typeof( RaidAreaLevelList ) ) )
        {
            Object prefab = Resources.Load< Object >("Prefabs/Area/Raid/RaidQuestLevelList");
            GameObject gobj = (GameObject)Object.Instantiate(prefab);
            gobj.transform.SetParent( EL_Singleton<RaidAreaUIController>.I.transform, false);

            RaidAreaLevelList script = gobj.GetComponent<RaidAreaLevelList>();
            EL_Singleton<RaidAreaUIController>.I.RegisterUI( script );
        }

        var raidAreaLevelList = EL_Singleton<RaidAreaUIController>.I.GetUI< RaidAreaLevelList >( );
        if ( EL_Singleton<RaidAreaDataHolder>.I.RaidBossInfo != null )
        {
            raidAreaLevelList.InitializeList( EL_Singleton<RaidAreaDataHolder>.I.SelectBossId );
        }
    }


    /*
     * ■ GetNextState
     */
    public override System.Type GetNextState() 
    {
        // Branch order matters: a zero boss ID exits even when boss info is missing. The list is
        // kept alive while quest data loads, so that branch does not destroy it.
        if ( EL_Singleton<RaidAreaDataHolder>.I.SelectBossId == 0 )
        {
            EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaLevelList>();
            EL_Singleton<GameManager>.I.SetFromQuestListToRaidData(false, 0);	//レイド終了時の戻り先を変えるためにフラグを設定する
            EL_Singleton<GameManager>.I.reOpenEventDungeonIndex = -1;	//前回ダンジョンから入りなおしのリクエストをクリア
            return typeof ( RaidAreaStart );
        }
        else if ( EL_Singleton<RaidAreaDataHolder>.I.RaidBossInfo == null )
        {
            return typeof ( RaidAreaLoadQuestData );
        }
        else if ( EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId > 0 )
        {
            EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaLevelList>();
            return typeof ( RaidAreaSelectDeck );
        }
        
        return this.GetType();
    }
}
