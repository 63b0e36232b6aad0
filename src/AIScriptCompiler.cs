using System.Collections.Generic;

/// <summary>
/// 敵AIスクリプトのコンパイラ. 字句解析(AIScriptTokenizer)の文字列定数を集め、書き出すデータ(AIEXPORT_DATA)を持つ.
/// </summary>
public class AIScriptCompiler
{
	/// <summary>
	/// コンパイル結果 (AIScriptData.AttachData で読み込む)
	/// </summary>
	public class AIEXPORT_DATA
	{
		public List<string> stringList = new List<string>();
		public List<CodeInfo> codeInfoList = new List<CodeInfo>();
		public int numCode;
		public int numGlobalVariable;
		/// <summary>
		/// -1 marks a function address that has not been set.
		/// </summary>
		public int addrFuncMain = -1;
		public int addrFuncCounter = -1;
		public int addrFuncSkillCounter = -1;
		public int addrFuncAlwaysSkillCounter = -1;
		public int addrFuncEnemyDead = -1;
		public int addrFuncEnemyDeadAction = -1;
		public List<int> motionNameAddrList = new List<int>();
	}

	private AIEXPORT_DATA m_exportData = new AIEXPORT_DATA();

	/// <summary>
	/// 文字列定数を登録し、その番号を返す(同じ文字列は同じ番号)
	/// </summary>
	public int AllocateConstString(string text)
	{
		// A linear search keeps each text only once: "a", "b", "a" get 0, 1, 0. Indexes stay valid
		// because the list is only ever appended to.
		int index = m_exportData.stringList.IndexOf(text);
		if (index < 0)
		{
			index = m_exportData.stringList.Count;
			m_exportData.stringList.Add(text);
		}
		return index;
	}
}
