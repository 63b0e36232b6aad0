/*
 * Declares, inside a MonoBehaviour, a nested record of three numeric fields describing one queued
 * shout.
 */
using UnityEngine;

public class RaidShoutNewQueue : MonoBehaviour
{
    public class Data
    { 
		public long fromId;		// 送り主プレイヤーID
        public int shoutType;  	//ShoutConst.ShoutTypeを参照
        public int shoutId;   	//ShoutConst.ShoutShoutActionごと
    }
}
