using System.Collections.Generic;

// 攻撃ダメージ
public class RaidMemberAttackData : ReceiveDataBase
{
	public List<RaidDamageInfo> damageList = new List<RaidDamageInfo>();

	public RaidMemberAttackData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		damageList.Clear();
		JSONObject listObj = jsonObj.GetField( WebSocketBase.PKT_K_ATK_DMG );
		if( listObj == null || listObj.list == null )
		{
			return;
		}
		foreach( JSONObject item in listObj.list )
		{
			RaidDamageInfo damage = new RaidDamageInfo();
			damage.Deserialize( item );
			damageList.Add( damage );
		}
	}
}
