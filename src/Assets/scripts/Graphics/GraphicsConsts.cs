using System;

/// <summary>
/// グラフィックス定数
/// </summary>
public static class GraphicsConsts {
    /// <summary>
    /// Each axis owns one bit, so AXIS_ALL is 7 and AXIS_NONE is 0.
    /// </summary>
    [Flags]
    public enum Axis {
        X = 1 << 0,
        Y = 1 << 1,
        Z = 1 << 2,
    }
    /// <summary>
    /// 何かしらの軸制御なし
    /// </summary>
    public const Axis AXIS_NONE = default( Axis );
    /// <summary>
    /// すべての軸制御
    /// </summary>
    public const Axis AXIS_ALL = Axis.X | Axis.Y | Axis.Z;
}
