/// <summary>
/// スペシャルパネルの値の指定(QuizData.spPanelRatioTypeDic の値).
/// </summary>
public class SpPanelParam
{
	public enum RatioType
	{
		None	= SPPANELPARAMTYPE.None,
		Percent	= SPPANELPARAMTYPE.Percent,
		Value	= SPPANELPARAMTYPE.Value,
	}
}
