using System;

/// <summary>
/// コレクションのバリュー型統一のためのインターフェース
/// </summary>
/// <typeparam name="T_ID">キー</typeparam>
public interface EL_IDMapValue< T_ID > where T_ID : IComparable
{
	T_ID GetID();
}
