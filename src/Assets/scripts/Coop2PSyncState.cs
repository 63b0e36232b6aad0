/*
 * Sends the co-op manager's state as an int together with a member ID. Serialize writes both
 * before calling the base serializer, and Deserialize reads them back, using 0 for either when it
 * is missing.
 */
using System;
using UnityEngine;

public class Coop2PSyncStateModel : Coop2PModelBase
{
	public Coop2PSyncStateData data = new Coop2PSyncStateData();

	public Coop2PSyncStateModel() {

	}

	public Coop2PSyncStateModel( Coop2PManager.State state )
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.COOP2P_STATE;

		// The enum is sent as its underlying int value. This constructor does not set m_memberId.
		this.data.m_state = ( int )state;
	}

	public override string Serialize ( JSONObject obj=null )
	{
		if ( obj == null )
		{
			// オブジェクトが空なので未作成の場合は作る
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		obj.AddField( PKT_C2_RECEIVE_ID, data.m_memberId );
		obj.AddField( PKT_C2_STATE, data.m_state );

		return base.Serialize ( obj );
	}

	public static Coop2PSyncStateModel Deserialize( JSONObject jsonObj ) {

		Coop2PSyncStateModel model = new Coop2PSyncStateModel();
		Coop2PSyncStateData dat = model.data;
		
		dat.m_memberId = jsonObj.GetLong( PKT_C2_RECEIVE_ID, 0L );
		dat.m_state = jsonObj.GetInt( PKT_C2_STATE, 0 );

		return model;
	}
}
