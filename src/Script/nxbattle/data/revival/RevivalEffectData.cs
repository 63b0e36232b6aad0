/*
 * Loads a revival effect's asset bundle name and version from JSON and counts how often it has
 * played.
 */
using UnityEngine;
using System.Collections;

public class RevivalEffectData : AbstractData {
	public string m_assetBundleName;
	public int m_assetBundleVersion;
	public int m_playCount;

	GameObject revivalEffetObj;

	public override void json2Data(JSONObject jsonObj){
		ArrayList list = jsonObj.list;
		// Only the first list element is read; a missing BundleId becomes empty, so validateData
		// returns false.
		m_assetBundleName = ((JSONObject)list[0]).GetString("BundleId", string.Empty);
		m_assetBundleVersion = ((JSONObject)list[0]).GetInt("Version", 0);
	}

	public override bool validateData(){
		if(!string.IsNullOrEmpty(m_assetBundleName)){
			return true;
		}
		else return false;
	}

	public string getPath(){
		return m_assetBundleName;
	}

	public void countupPlayCount(){
		m_playCount++;
	}
}
