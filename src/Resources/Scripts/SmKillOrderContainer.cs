/*
 * Stores, for each battle, the turn on which each of up to five enemies was defeated, with 0
 * meaning no record, and round-trips the data through a text form. Export joins each battle's five
 * values with ',' and the battles with '_', so two battles give "3,0,0,0,0_1,1,0,0,0", which
 * Import splits back into the grid. GetKillNumBattleIndex counts the enemies of one battle
 * recorded at a given turn.
 */
using System;
using System.Text;
using UnityEngine;

public class SmKillOrderContainer
{
	// 定数
	private const Int32 ENEMY_MAX		= 5;
	private const Int32 ENEMY_NONE_VALUE	= 0;
	private const char SEPARATOR_BATTLE = '_';
	private const char SEPARATOR_ENEMY  = ',';


	// メンバ
	Int32[,]	m_container;


	public SmKillOrderContainer(Int32 battleCount)
	{
		if (battleCount <= 0) {
			// A count of zero or less still gets one battle row.
			battleCount = 1;
		}
		m_container	= new Int32[battleCount, ENEMY_MAX];
		_ClearContainer();
	}
	public SmKillOrderContainer(string importStr)
	{
		// A null or empty string leaves m_container null, so updates are ignored and Export
		// returns an empty string.
		Import(importStr);
	}

	/// <summary>
	/// バトルごとに戦闘終了ターン数記録
	/// </summary>
	/// <param name="battleIndex">バトルインデックス</param>
	/// <param name="enemyIndex">倒した敵のインデックス</param>
	/// <param name="turn">全滅時ターン数</param>
	public void UpdateRecord(Int32 battleIndex, Int32 enemyIndex, Int32 turn)
	{
		if (null == m_container) {
			return ;
		}

		// バトル配列の範囲内か？
		if ((battleIndex < 0) || (m_container.GetLength(0) <= battleIndex)) {
			return;
		}

		// 敵インデックスの範囲内か？
		if ((enemyIndex < 0) || (m_container.GetLength(1) <= enemyIndex)) {
			return;
		}

		// Turns below 1 are stored as 1, so a recorded kill never reads as 0 (no record).
		m_container[battleIndex, enemyIndex] = Mathf.Max(turn, 1);
	}

	/// <summary>
	/// バトルごとにターン数指定により敵を倒せた数取得
	/// </summary>
	/// <param name="battleIndex">バトルインデックス</param>
	/// <param name="turn">全滅時ターン数</param>
	/// <returns>バトルごとに指定ターン数で敵を倒せた数</returns>
	public Int32 GetKillNumBattleIndex(Int32 battleIndex, Int32 turn)
	{
		Int32 killCount = 0;
		if (null == m_container) {
			return killCount;
		}
		
		// バトル配列の範囲内か？
		if ((battleIndex < 0) || (m_container.GetLength(0) <= battleIndex)) {
			return killCount;
		}
		
		for (Int32 enemyIndex = 0; enemyIndex<m_container.GetLength(1); enemyIndex++) {
			Int32 data = m_container[battleIndex, enemyIndex];
			// Only exact matches count; asking for turn 0 counts the unrecorded slots.
			if (data == turn) {
				killCount++;
			}
		}

		return killCount;
	}

	public void Import(string s)
	{
		if (string.IsNullOrEmpty(s)) {
			return;
		}

		try {
			string[] rowDatas = s.Split(SEPARATOR_BATTLE);

			// 初期化
			m_container = null;
			// The number of rows follows the number of '_' parts; an empty part stays all zeros.
			m_container	= new Int32[rowDatas.Length, ENEMY_MAX];
			_ClearContainer();

			// バトルごと
			for (Int32 rowIndex=0; rowIndex<m_container.GetLength(0); rowIndex++) {
				if (string.IsNullOrEmpty(rowDatas[rowIndex])) {
					continue;
				}
				string[] colDatas = rowDatas[rowIndex].Split(SEPARATOR_ENEMY);

				// 1バトルの敵ごと
				for (Int32 colIndex=0; colIndex<colDatas.Length; colIndex++) {
					// A value that cannot be parsed becomes 0; more than five values in a battle
					// throw and fall through to the catch.
					Int32.TryParse(colDatas[colIndex], out m_container[rowIndex, colIndex]);
				}
			}
		} catch (Exception) {
			// ちょっと多めに作る
			m_container	= new Int32[10, ENEMY_MAX];
			_ClearContainer();
		}
	}

	public string Export()
	{
		try {
			if (null == m_container) {
				return string.Empty;
			}

			StringBuilder builder = new StringBuilder();

			// バトルごと
			for (Int32 rowIndex=0; rowIndex<m_container.GetLength(0); rowIndex++) {
				if (0 != rowIndex) {
					builder.Append(SEPARATOR_BATTLE);
				}

				// 1バトルの敵ごと
				for (Int32 colIndex=0; colIndex<m_container.GetLength(1); colIndex++) {
					if (0 != colIndex) {
						builder.Append(SEPARATOR_ENEMY);
					}
					// Every slot is written, zeros included, so each battle always has five
					// values.
					builder.Append(m_container[rowIndex, colIndex]);
				}
			}

			return builder.ToString();
		} catch (Exception) {
			return string.Empty;
		}
	}

	private void _ClearContainer()
	{
		if (null == m_container) {
			return;
		}
		Array.Clear(m_container, 0, m_container.Length);
	}
}
