/// <summary>
/// コスト情報. QuizManager.isActiveTimeControl が見る、時間を止めないスキルの種類だけを持つ.
/// このバージョンの SkillData.Type にはない種類なので、値は SkillData.Type の範囲の外に置く.
/// </summary>
public class CostData
{
	public class CostInfo
	{
		public class SkillData
		{
			public enum Type
			{
				/// <summary>
				/// Each later member counts up by one, giving Invalid+1 through Invalid+6.
				/// </summary>
				Time = (int)global::SkillData.Type.Invalid + 1,
				EnemyHpDownAndTime,
				TimeMinusExpCylinderArrow,
				KillSLvMax,
				SLvMaxByMagia,
				LimitBreakWilMemoryNumByMyGroup,
			}
		}
	}
}
