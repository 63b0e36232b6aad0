/*
 * Root of the 2P socket data types; its Deserialize does nothing unless a subclass overrides it.
 */
using System;

[Serializable]
public class Coop2PSocketDataBase {

	public virtual void Deserialize(JSONObject jsonObj){}
}
