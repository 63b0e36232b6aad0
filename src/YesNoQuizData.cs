using System;

/// <summary>
/// Yes/Noクイズデータ
/// </summary>
[Serializable]
public class YesNoQuizData {
	
	/// <summary>
	/// クイズID(1から連番)
	/// </summary>
	public int		id;

	/// <summary>
	/// クイズ文言
	/// </summary>
	public string	text;

	/// <summary>
	/// 正解の型(1:YES / 2:NO) 
	/// </summary>
	public int		type;

	/// <summary>
	/// 正解率(0～100%)
	/// </summary>
	public int		ri;
}
