using UnityEngine;

// 協力プレイの準備待ちダイアログのメンバー（討伐の準備待ちと同じ表示）
public class Coop2PWaitReadyItem : RaidBattleWaitReadyItem
{
	public void SetData(Coop2PMemberData data, int number)
	{
		RaidRoomInfoData.RoomMemberData memberData = new RaidRoomInfoData.RoomMemberData();
		memberData.memberID = data.memberID;
		memberData.name = data.status.name;
		memberData.level = data.status.level;
		memberData.apealComment = data.status.comment;
		memberData.cardName = data.card.iconName;
		memberData.cardAttr = data.card.attribute;
		memberData.cardSubAttr = data.card.subAttribute;
		memberData.cardRarity = data.card.rare;
		memberData.isMe = (data.memberID == EL_Singleton<Coop2PManager>.GetInstance().MyID);
		SetData(memberData, number);
	}
}
