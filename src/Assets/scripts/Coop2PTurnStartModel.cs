/*
 * Builds the turn-start packet: an ordered list of member IDs with login times, plus two random
 * seeds, one of them for field attacks. Serialize writes the member list as a JSON array and the
 * seeds as numbers before calling the base class. Deserialize rebuilds the list in the same order
 * and reads the seeds, defaulting to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coop2PTurnStartModel : Coop2PModelBase
{
	public Coop2PTurnStartData	data	=	new Coop2PTurnStartData();
	
	
	public Coop2PTurnStartModel () : base()
	{
		
	}
	
	public Coop2PTurnStartModel ( List<Coop2PMemberData> toList, int randomSeed, int fieldAttackRandomSeed ) : base()
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.TURN_START;
		
		this.data.randomSeed	=	randomSeed;
		this.data.fieldAttackRandomSeed	=	fieldAttackRandomSeed;

		// 自分（ホスト）情報を追加
		foreach ( var itrMd in toList )
		{
			// Only the member ID and login time are carried over from each member record.
			Coop2PTurnStartData.StartData startDat = new Coop2PTurnStartData.StartData();
			
			startDat.id		= itrMd.memberID;
			startDat.time	= itrMd.loginTime;
			
			data.list.Add( startDat );
		}
	}
	
	public override string Serialize (JSONObject obj=null)
	{
		if ( obj == null )
		{	// オブジェクトが空なので未作成の場合は作る
			obj	= new JSONObject(JSONObject.Type.OBJECT);
		}

		// The array follows the order of data.list, and Deserialize appends the entries in that
		// same order.
		JSONObject	jsonArray	= new JSONObject(JSONObject.Type.ARRAY);
		foreach ( var listData in data.list )
		{
			jsonArray.Add(
				listData.Serialize()
			);
		}
		obj.AddField ( Coop2PTurnStartData.START_MEMBER_DATA, jsonArray );
		obj.AddField ( Coop2PTurnStartData.START_RANDOM_SEED, data.randomSeed );
		obj.AddField ( Coop2PTurnStartData.START_FIELD_ATTACK_RANDOM_SEED, data.fieldAttackRandomSeed );

		
		return base.Serialize(
					obj
				);
	}

	public static new Coop2PTurnStartModel Deserialize( JSONObject jsonObj )
	{

		Coop2PTurnStartModel model	=	new Coop2PTurnStartModel();
		Coop2PTurnStartData d = model.data;

        // A packet without the member field skips this block, leaving the list as the new data
        // object created it.
        if ( jsonObj.HasField( Coop2PTurnStartData.START_MEMBER_DATA ) )
		{
	        JSONObject jsa = jsonObj.GetField( Coop2PTurnStartData.START_MEMBER_DATA );
	        foreach ( JSONObject js in jsa.list )
	        {
		        Coop2PTurnStartData.StartData data = new Coop2PTurnStartData.StartData();
		        data.Deserialize( js );
	
		        d.list.Add( data );
	        }
		}
		d.randomSeed	=	(int)jsonObj.GetInt( Coop2PTurnStartData.START_RANDOM_SEED, 0 );
		d.fieldAttackRandomSeed	=	(int)jsonObj.GetInt( Coop2PTurnStartData.START_FIELD_ATTACK_RANDOM_SEED, 0 );

		return model;
	}
}
