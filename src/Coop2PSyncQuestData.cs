/*
 * Quest sync data holding a list of boost colors and its packet key.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Coop2PSyncQuestData : Coop2PSocketDataBase
{
	public List<int> boostColorStack = new List<int>();

	public static readonly string PKT_BOOST_STACK = "cbs";
}
