/// <summary>
/// 共通スキル演出のアセット.
/// </summary>
public static class AssetSkillCommon
{
  // レイドの敵が共通で使うスキルのエフェクト(ダメージガード)
  private static readonly string[] COMMON_EFFECTS_FOR_RAID = new string[] { "EF_EN_DamageGuard" };

  /// <summary>
  /// レイド共通のスキルのエフェクトのアセット名.
  /// </summary>
  public static string[] GetCommonEffectsForRaid()
  {
    return COMMON_EFFECTS_FOR_RAID;
  }
}
