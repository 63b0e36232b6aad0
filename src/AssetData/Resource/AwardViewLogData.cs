/// <summary>
/// 画面遷移時に各リストの位置を保存するデータ
/// </summary>
public class AwardViewLogData {
	/// <summary>
	/// 属性全てONの属性フラグ
	/// </summary>
	public const int BIT_ALL_ATTR_ENABLE = 1 | 1 << 1 | 1 << 2;
	/// <summary>
	/// ログページ数を初期化するための定数
	/// </summary>
	public const int DEFAULT_PAGE_NUM = 0;

	/// <summary>
	/// キャラ投票画面ログデータ
	/// </summary>
	public class CharaPageData {
		private int m_pageNum = 0;
		public int PageNum { get{ return m_pageNum; } }
		/// <summary>
		/// The default has all three attribute bits set (1 | 2 | 4 = 7), so a new log starts with
		/// no attribute filtered out.
		/// </summary>
		private int m_attrFilterBit = BIT_ALL_ATTR_ENABLE;
		public int AttrFilterBit { get{ return m_attrFilterBit; } }
		/// <summary>
		/// -1 is the starting value for the event filter, and the parameterless constructor sets it
		/// again.
		/// </summary>
		private int m_eventFilterBit = -1;
		public int EventFilterID { get{ return m_eventFilterBit; } }
		private string m_searchString = string.Empty;
		public string SearchString { get{ return m_searchString; } }

		public CharaPageData() {
			m_pageNum			= DEFAULT_PAGE_NUM;
			m_attrFilterBit		= BIT_ALL_ATTR_ENABLE;
			m_eventFilterBit	= -1;
			m_searchString		= string.Empty;
		}
		/// <summary>
		/// Routing through UpdateValues means both construction paths assign the same four fields;
		/// the search string falls back to an empty string when omitted.
		/// </summary>
		public CharaPageData( int _pageNum, int _attrBit, int _eventFilterBit, string _searchStr = "" ) {
			this.UpdateValues( _pageNum, _attrBit, _eventFilterBit, _searchStr );
		}

		/// <summary>
		/// Overwrites all four values together with no range or null checks, so callers must pass
		/// the complete state each time.
		/// </summary>
		public void UpdateValues( int _pageNum, int _attrBit, int _eventFilterBit, string _searchStr = "" ) {
			m_pageNum			= _pageNum;
			m_attrFilterBit		= _attrBit;
			m_eventFilterBit	= _eventFilterBit;
			m_searchString		= _searchStr;
		}
	}

	/// <summary>
	/// イベント投票画面ログデータ
	/// </summary>
	public class EventPageData {
		private int m_pageNum = 0;
		public int PageNum { get{ return m_pageNum; } }
		private int m_selectSeriesIndex = -1;
		public int SelectSeriesIndex { get{ return m_selectSeriesIndex; } }

		public EventPageData() {
			m_pageNum			= DEFAULT_PAGE_NUM;
			m_selectSeriesIndex = -1;
		}
		public EventPageData( int _pageNum, int _selectIndex ) {
			this.UpdateValues( _pageNum, _selectIndex );
		}

		/// <summary>
		/// Replaces both values at once; -1 is the unselected series index that the parameterless
		/// constructor uses.
		/// </summary>
		public void UpdateValues( int _pageNum, int _selectIndex ) {
			m_pageNum = _pageNum;
			m_selectSeriesIndex = _selectIndex;
		}
	}

	/// <summary>
	/// Keyed by ranking ID, with at most one log object per ID, added lazily by the getters below.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, CharaPageData> m_charaPageLogDataDic = new System.Collections.Generic.Dictionary<int, CharaPageData>();
	private System.Collections.Generic.Dictionary<int, EventPageData> m_eventPageLogDataDic = new System.Collections.Generic.Dictionary<int, EventPageData>();

	public AwardViewLogData() {
		m_eventPageLogDataDic = new System.Collections.Generic.Dictionary<int, EventPageData>();
		m_charaPageLogDataDic = new System.Collections.Generic.Dictionary<int, CharaPageData>();
	}

	/// <summary>
	/// Returns the same stored instance for repeated calls with one ranking ID, so changes made
	/// through UpdateValues persist between calls. An unknown ID gets a new default entry.
	/// </summary>
	public CharaPageData GetCharaPageLogData( int rankingId ) {
		if( m_charaPageLogDataDic != null ) {
			// キーが無ければ生成する
			if( !m_charaPageLogDataDic.ContainsKey( rankingId ) ) {
				m_charaPageLogDataDic[rankingId] = new CharaPageData();
			}
			return m_charaPageLogDataDic[rankingId];
		}
		// Reached only if the dictionary field is null, which the shown code never assigns.
		return null;
	}

	public EventPageData GetEventPageLogData( int rankingId ) {
		if( m_eventPageLogDataDic != null ) {
			// キーが無ければ生成する
			if( !m_eventPageLogDataDic.ContainsKey( rankingId ) ) {
				m_eventPageLogDataDic[rankingId] = new EventPageData();
			}
			return m_eventPageLogDataDic[rankingId];
		}
		return null;
	}
}
