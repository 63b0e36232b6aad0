using System.Collections.Generic;
/// <summary>
/// チート情報を管理するクラス
/// </summary>
public class CheatManager : EL_Singleton<CheatManager>
{
	private List<string> 	_logList = new List<string>();
	
	public List<string> logList
	{
		get
		{
			return _logList;
		}
	}

	protected override void Initialize() {

	}
	
	private void Start()
	{
	}
	
	// Update is called once per frame
	private void Update() {
	
	}
	
	public void SendLogListClear()
	{
		logList.Clear();
	}
}
