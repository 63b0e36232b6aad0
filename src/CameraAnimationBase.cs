/*
 * Maps battle camera motion IDs to clip names on the attached Animation component. Awake records
 * clip names in enumeration order. A lookup prefers an externally registered override, then the
 * first clip whose name contains the ID's enum name, then fallbacks. Overrides can be saved as
 * "id,index|id,index" text and applied again, where index is a clip's position in the Animation's
 * enumeration, so saved text matches only while that order stays the same.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraAnimationBase : MonoBehaviour
{
    // 外部から追加されたアニメーション名のリスト
    Dictionary<BTLCAMERA_MOTIONID, string> m_exAnimNameList = new Dictionary<BTLCAMERA_MOTIONID, string>();

    /// <summary>
    /// Maps each clip name to its enumeration position, filled once in Awake.
    /// </summary>
    private Dictionary<string, int> m_clipNoList = new Dictionary<string,int>();
	
	/// <summary>
	/// Keeps enumeration order; the fallbacks return the entry at index 1.
	/// </summary>
	private List<string> m_clipNameList = new List<string>();
    
	/// <summary>
	/// With no Animation component, both lists stay empty.
	/// </summary>
	void Awake()
    {
        if(this.animation != null)
        {
            int _no = 0;
            //アニメーション名で参照する
            foreach (AnimationState state in animation)
            {
                m_clipNoList.Add(state.name, _no);
				m_clipNameList.Add( state.name );
                _no++;
            }
        }
    }
    public string SearchClipNameByMotionID(BTLCAMERA_MOTIONID motionID)
    {
        // 外部から追加されたモーションを探す
        string _addedClipName = SearchExternalAnimationNameByMotionID(motionID);
        // A registered override wins, even when a built-in clip name would also match.
        if (!string.IsNullOrEmpty(_addedClipName)) return _addedClipName;


        // 基本モーションを検索
        string searchName = "";

        searchName = motionID.ToString();

        foreach( string clipName in m_clipNameList )
        {
            // This is a substring test, and the first clip in order wins. For example, the ID name
            // "Attack" would match a clip named "Attack_02".
            if( clipName.Contains( searchName ) )
            {
                return clipName;
            }
        }

        // AngryIn and StunIn with no clip of their own borrow the EnemyDeath clip.
        if(motionID == BTLCAMERA_MOTIONID.AngryIn || motionID ==BTLCAMERA_MOTIONID.StunIn )
        {
            searchName = BTLCAMERA_MOTIONID.EnemyDeath.ToString();
            foreach( string clipName in m_clipNameList )
            {
                if( clipName.Contains( searchName ) )
                {
                    return clipName;
                }
            }
        }
        // The last fallback is the second clip, which requires at least two clips.
        return m_clipNameList[1];
    }

    public string GetNameByIndex( int _idx )
    {
        // Any out-of-range index becomes 1. For example, -1 or Count both return the second clip.
        if( _idx >= m_clipNameList.Count || _idx < 0 )
        {
            _idx = 1;
        }
        return m_clipNameList[_idx];
    }

    public int GetAnimationCount()
    {
        return m_clipNameList.Count;
    }

    // カメラワークの独自追加部分適用のための関数
    public void RegisterExternalAnimationName(BTLCAMERA_MOTIONID targetID, string exAnimName)
    {
        // Replaces an existing override for the same ID instead of adding a second one.
        if(m_exAnimNameList == null)
        {
            m_exAnimNameList = new Dictionary<BTLCAMERA_MOTIONID, string>();
        }

        if(m_exAnimNameList.ContainsKey(targetID))
        {
            m_exAnimNameList[targetID] = exAnimName;
        }
        else
        {
            m_exAnimNameList.Add(targetID, exAnimName);
        }
    }

    // 外部から追加されたアニメーション名リストから、引数IDに一致するアニメーションサーチ
    private string SearchExternalAnimationNameByMotionID(BTLCAMERA_MOTIONID targetID)
    {
        if(m_exAnimNameList.ContainsKey(targetID))
        {
            return m_exAnimNameList[targetID];
        }

        return null;
    }

    // データ保存のために、アニメーション名リストの作成
    public string MakeExternalAnimationNameList()
    {
        // Returns an empty string when no overrides exist. For example, an override from ID value
        // 5 to the clip at position 3 gives "5,3", and entries are joined with "|".
        if(m_exAnimNameList.Count <= 0) return string.Empty;

        List<string> _exAnimList = new List<string>();

        foreach(BTLCAMERA_MOTIONID key in m_exAnimNameList.Keys)
        {
            int _animIndex = SearchAnimationIndexByName(m_exAnimNameList[key]);
            // An override whose clip name is not found on the Animation is left out of the saved
            // text.
            if(_animIndex >= 0)
            {
                _exAnimList.Add(string.Format("{0},{1}", (int)key, _animIndex));
            }
        }

        return string.Join("|", _exAnimList.ToArray());
    }

    // 保存されていたアニメーションリストの適用
    public void ApplyExternalAnimationNameList(string exAnimNameList)
    {
        // Adds to any existing overrides rather than clearing them. Pieces with fewer than two
        // comma parts are skipped, and int.Parse throws on non-numeric text.
        if(string.IsNullOrEmpty(exAnimNameList)) return;

        string[] _splitList = exAnimNameList.Split('|');

        foreach(var _str in _splitList)
        {
            string[] _splitStr = _str.Split(',');
            if(_splitStr.Length >= 2)
            {
                BTLCAMERA_MOTIONID _motionID = (BTLCAMERA_MOTIONID)int.Parse(_splitStr[0]);
                int _animationIndex = int.Parse(_splitStr[1]);
                string _animationName = SearchAnimationNameByIndex(_animationIndex);

                // An index with no clip yields an empty name and is skipped.
                if(!string.IsNullOrEmpty(_animationName))
                {
                    RegisterExternalAnimationName(_motionID, _animationName);
                }
            }
        }
    }

    // アニメーション名からインデックスのサーチ
    private int SearchAnimationIndexByName(string targetName)
    {
        // Walks the Animation in the same order Awake used, so saved indexes line up with
        // enumeration positions.
        int _num = 0;

        foreach (AnimationState _state in animation)
        {
            if(_state != null && _state.name == targetName)
            {
                return _num;
            }
            _num++;
        }

        return -1;
    }

    // アニメーションインデックスからアニメーション名のサーチ
    private string SearchAnimationNameByIndex(int targetIndex)
    {
        // Same enumeration order as Awake. Returns an empty string when the index is past the last
        // state.
        int _num = 0;

        foreach (AnimationState _state in animation)
        {
            if (_state != null && _num == targetIndex)
            {
                return _state.name;
            }
            _num++;
        }

        return string.Empty;
    }
}
