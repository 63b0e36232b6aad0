using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// レイドのバトルフィールド(マップモデル)
/// プレイヤー・敵の配置ロケーターと、フィールド演出の再生速度を扱う
/// </summary>
public class RaidBattleField : MonoBehaviour
{
	public const string AVATAR_ROOT_PREFIX = "AvatarRoot_";
	public const string ENEMY_ROOT_PREFIX = "EnemyRoot_";

	private Dictionary<string, Transform> m_locatorList = new Dictionary<string, Transform>();

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="parent">親</param>
	/// <param name="transOffset">旧バージョン互換の位置補正</param>
	/// <param name="offsetPosition">フィールドごとの位置オフセット</param>
	public void Initialize( Transform parent, Vector3 transOffset, Vector3 offsetPosition )
	{
		transform.SetParent( parent, false );
		transform.localPosition = transOffset + offsetPosition;

		m_locatorList.Clear();
		foreach( Transform t in GetComponentsInChildren<Transform>( true ) )
		{
			if( t.name.StartsWith( AVATAR_ROOT_PREFIX ) || t.name.StartsWith( ENEMY_ROOT_PREFIX ) )
			{
				m_locatorList[ t.name ] = t;
			}
		}
	}

	/// <summary>
	/// プレイヤーキャラの配置ロケーター(無ければnull)
	/// </summary>
	public Transform GetAvatarRoot( int index )
	{
		return SearchLocator( AVATAR_ROOT_PREFIX + index );
	}

	/// <summary>
	/// 敵の配置ロケーター(無ければnull)
	/// </summary>
	public Transform GetEnemyRoot( int index )
	{
		return SearchLocator( ENEMY_ROOT_PREFIX + index );
	}

	private Transform SearchLocator( string locatorName )
	{
		Transform locator = null;
		m_locatorList.TryGetValue( locatorName, out locator );
		return locator;
	}

	/// <summary>
	/// フィールドのアニメーション・パーティクルの再生速度を設定する
	/// </summary>
	public void SetEffectDeltaRate( float rate )
	{
		foreach( Animation anim in GetComponentsInChildren<Animation>( true ) )
		{
			foreach( AnimationState state in anim )
			{
				state.speed = rate;
			}
		}
		foreach( ParticleSystem ps in GetComponentsInChildren<ParticleSystem>( true ) )
		{
			ps.playbackSpeed = rate;
		}
	}
}
