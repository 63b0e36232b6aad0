using UnityEngine;

/// <summary>
/// レイドのマップアセットのルートに付く、切り替えられるバトルフィールドの一覧
/// </summary>
public class RaidBattleMapSet : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_battleFields = new GameObject[0];
	[SerializeField]
	private Vector3[] m_fieldOffset = new Vector3[0];
	[SerializeField]
	private Vector3[] m_cameraOffset = new Vector3[0];

	public GameObject[] BattleFields
	{
		get{ return m_battleFields; }
	}

	public Vector3[] FieldOffset
	{
		get{ return m_fieldOffset; }
	}

	public Vector3[] CameraOffset
	{
		get{ return m_cameraOffset; }
	}

	/// <summary>
	/// フィールドごとにオフセットがそろっているか
	/// </summary>
	public bool IsValid()
	{
		if( m_battleFields == null || m_battleFields.Length == 0 ){ return false; }
		if( m_fieldOffset == null || m_fieldOffset.Length < m_battleFields.Length ){ return false; }
		if( m_cameraOffset == null || m_cameraOffset.Length < m_battleFields.Length ){ return false; }
		return true;
	}
}
