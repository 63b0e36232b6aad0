/*
 * Plain mutable holder of an enemy's avatar asset and its damage and count tallies, all starting
 * at zero.
 */
using UnityEngine;

public class PvnMusouEnemyData{
	
	public AssetFileData avatar;
	public int enemyHpBase = 0;
	public int totalDamage = 0;
	public int prevTurnTotalDamage = 0;
	public int currentTurnTotalAttackDamage = 0;
	public int currentTurnTotalSkillDamage = 0;
	public int pvnMusouRenderCount = 0;
	public int pvnMusouBlowAwayCount = 0;


	public PvnMusouEnemyData() {}
}
