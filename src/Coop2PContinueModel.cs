/*
 * Sends a continue decision and a selector number as a 2P packet, writing the flag under
 * PKT_K_CONTINUE and the selector under gsl, and reading both back the same way.
 */
using UnityEngine;
using System;

/// <summary>
/// 2P. 
/// </summary>
[Serializable]
public class Coop2PContinueModel : Coop2PModelBase 
{
	public Coop2PContinueData data = new Coop2PContinueData();
 

	public Coop2PContinueModel() {}
	public Coop2PContinueModel(bool isContinue, int selector)
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.CONTINUE;
		
		this.data.IsContinue = isContinue;
		this.data.Selector = selector;
	}


	public override string Serialize (JSONObject obj)
	{
		if(obj == null)
			obj = new JSONObject(JSONObject.Type.OBJECT);
		
		// The flag travels as 1 or 0; on reading, any non-zero value becomes true and a missing
		// key gives false.
		obj.AddField(PKT_K_CONTINUE, (data.IsContinue ? 1 : 0));
		obj.AddField("gsl", data.Selector);
		
		return base.Serialize (obj);
	}

	public static Coop2PContinueModel Deserialize(JSONObject jsonObj)
	{
		Coop2PContinueModel model = new Coop2PContinueModel();
		Coop2PContinueData data = model.data;
		
		data.IsContinue = jsonObj.GetInt(PKT_K_CONTINUE, 0) == 0 ? false : true;
		data.Selector = jsonObj.GetInt("gsl", 0);
        
        return model;
	}
}
