/*
 * Sends a deck number and the deck's cards as a JSON packet and rebuilds them on receipt; each
 * card carries its name, rarity, attributes, flash icon type and skills. Serialize nests each card
 * under a numbered key and each skill under a numbered key inside its card. Deserialize walks the
 * same numbering up to the lengths of the card and skill arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coop2PUserInfoModel : Coop2PModelBase
{
	public Coop2PUserInfoData	data = new Coop2PUserInfoData();
	
	
	public Coop2PUserInfoModel () : base()
	{
		
	}
	
	public Coop2PUserInfoModel ( List<Coop2PUserCardInfoData> cardList, int deckNo ) : base()
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.USER_STATUS_INFO;

		// カード情報を保持する
		this.data.deckNo = deckNo;
		// Exactly the first five cards are copied. cardList therefore needs at least five entries
		// or the indexer throws, and Cards needs at least five slots.
		for( int i=0 ; i<5 ; ++i) {
			this.data.Cards[i] = cardList[i];
		}
	}
	
	public override string Serialize (JSONObject obj=null)
	{
		if ( obj == null )
		{	// オブジェクトが空なので未作成の場合は作る
			obj	=	new JSONObject( JSONObject.Type.OBJECT );
		}

		obj.AddField( "dn", this.data.deckNo );

		for( int i = 0 ; i < this.data.Cards.Length ; ++i ) 
		{
			JSONObject jo_card = new JSONObject( JSONObject.Type.OBJECT );
			Coop2PUserCardInfoData	userCardData = this.data.Cards[i];

			jo_card.AddField( "cn", userCardData.cardName );
			jo_card.AddField( "cr", userCardData.cardRare );
			jo_card.AddField( "da", userCardData.cardAttr );
			jo_card.AddField( "dsa", userCardData.cardSubAttr );
			jo_card.AddField( "cf", userCardData.flashIconType );


			for ( int j = 0 ; j < userCardData.cardSkills.Length; ++j ) {
				JSONObject jo_skill = new JSONObject( JSONObject.Type.OBJECT );
				Coop2PUserCardSkillInfoDta skill = userCardData.cardSkills[j];
				
				jo_skill.AddField( "skltk", skill.skillType );
				jo_skill.AddField( "sklvr", skill.assetVer );
				
				// Keys are zero-padded to two digits, so the third skill becomes skl02 and the
				// second card becomes dcl01.
				jo_card.AddField( "skl" + j.ToString("D2"), jo_skill );
			}
			
			obj.AddField( "dcl" + i.ToString("D2"), jo_card );
		}
		
		return base.Serialize(
					obj
				);
	}

	public static new Coop2PUserInfoModel Deserialize( JSONObject jsonObj )
	{
		
		Coop2PUserInfoModel model	=	new Coop2PUserInfoModel();
		Coop2PUserInfoData d = model.data;

		d.deckNo = jsonObj.GetInt( "dn", 0 );
		// Each card and skill key up to those lengths is read without a presence check, so the
		// packet is expected to carry all of them.
		for( int i = 0 ; i < d.Cards.Length ; ++i ) {
			JSONObject jo_card = jsonObj.GetField( "dcl" + i.ToString("D2") );
				
			Coop2PUserCardInfoData card = new Coop2PUserCardInfoData();
			card.cardName = jo_card.GetString( "cn", string.Empty );
			card.cardRare = ( int )jo_card.GetInt( "cr", 0 );
			card.cardAttr = ( int )jo_card.GetInt( "da", 0 );
			card.cardSubAttr = ( int )jo_card.GetInt( "dsa", 0 );
			card.flashIconType = ( int )jo_card.GetInt( "cf", 0 );


			for ( int j = 0 ; j < card.cardSkills.Length; ++j ) {
				JSONObject jo_skill = jo_card.GetField( "skl" + j.ToString("D2") );
				
				Coop2PUserCardSkillInfoDta skill = new Coop2PUserCardSkillInfoDta();
				
				skill.skillType = ( int )jo_skill.GetInt( "skltk", 0 );
				skill.assetVer = ( int )jo_skill.GetInt( "sklvr", 0 );
				
				card.cardSkills[j] = skill;
			}
			
			d.Cards[i] = card;
        }

		return model;
	}
}
