public enum DECLARATIONID
{
    NONE = 0,

    /// @brief 戻り値がない
    VOID,
    /// @brief 符号付き4バイト整数
    INT,
}
