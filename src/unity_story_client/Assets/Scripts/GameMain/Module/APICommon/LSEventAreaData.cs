// LSAreaData の各イベントエリアの保存データ.
// これらを埋める変換はどこにもなく、持つ値はない.

/// <summary>
/// 死にイベント(リサイタル)エリアのLocalSave用データ.
/// </summary>
public class LSDieEventAreaData
{
}

/// <summary>
/// EVEイベントエリアのLocalSave用データ.
/// </summary>
public class LSEVEAreaData
{
}

/// <summary>
/// Gather.Sephiroth イベントエリアのLocalSave用データ.
/// </summary>
public class LSSacredWorldAreaData
{
}

/// <summary>
/// Esterella イベントエリアのLocalSave用データ.
/// </summary>
public class LSEsterellaEventAreaData
{
}
