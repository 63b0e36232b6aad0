/*
 * Builds the turn-end packet: death flag, dead attribute, resurrection count, genre selector
 * number and a snapshot of each enemy's ID, HP and remaining turns. The constructor fills
 * fixed-size arrays from the live enemies. Serialize flattens each array into a comma-joined
 * string, and Deserialize splits those strings back into the same arrays.
 */
using UnityEngine;

public class Coop2PTurnEndModel : Coop2PModelBase
{
	public Coop2PTurnEndData data = new Coop2PTurnEndData();
	
	public Coop2PTurnEndModel ()
	{}

	/// <summary>
	/// Slots are filled in enemy order. A null enemy, or one without parameters, keeps its slot but
	/// writes zeros, so enemies {A, null, B} give HP {A's HP, 0, B's HP}.
	/// </summary>
	public Coop2PTurnEndModel ( bool isDied, int isDeadAttr, int resurrectionCnt, Enemy [] enemies, int genreSelector )
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.TURN_END;

		data.isDied = isDied;
		data.isDeadAttr = isDeadAttr;
		data.resurrectionCnt = resurrectionCnt;
		data.genreSelectorNo = genreSelector;

		// 現在の敵状態を作る
		int i = 0;
		// The index advances only after a slot is written, so once the arrays are full any further
		// enemies are skipped.
		foreach ( Enemy itrE in enemies ) {

			// 敵の数と配列数が合わないことは無いはずだが
			//        エラーで止まるのは避けるためパスする形で
			if ( data.enemiesHp.Length <= i ) { continue; }

			if ( itrE == null || itrE.param == null )
			{
				this.data.enemiesID[i] = 0;
				this.data.enemiesHp[i] = 0;
				this.data.enemiesTurn[i] = 0;
			}
			else
			{
				this.data.enemiesID[i] = itrE.param.id;
				this.data.enemiesHp[i] = itrE.param.currentHp;
				this.data.enemiesTurn[i] = itrE.param.currentTurn;
			}

			i++;
		}
	}

	public override string Serialize (JSONObject obj=null)
	{
		if ( obj == null )
		{	// オブジェクトが空なので未作成の場合は作る
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		obj.AddField( Coop2PTurnEndData.RAID_IS_DIED, data.isDied );
		obj.AddField( Coop2PTurnEndData.RAID_IS_DEAD_ATTR, data.isDeadAttr );
		obj.AddField( Coop2PTurnEndData.RAID_RESURRECTION_COUNT, data.resurrectionCnt );

		obj.AddField( Coop2PTurnEndData.SYNC_GENRE_SELECTOR, data.genreSelectorNo );

		// HP変化のシリアライズデータ
		string jsonStr = string.Empty;
		// Three HP values 120, 0 and 45 become the string 120,0,45, and an empty array gives an
		// empty string.
		for ( int i = 0; i < data.enemiesHp.Length; ++i ) 
		{
			jsonStr += data.enemiesHp[i].ToString();
			if ( i < data.enemiesHp.Length - 1 ) {	// 最後以外は間にカンマを挿入
				jsonStr += ",";
			}	
		}	
		obj.AddField( Coop2PTurnEndData.SYNC_ENEMY_HP, jsonStr );

		
		// 敵IDのシリアライズデータ
		string idStr = string.Empty;
		for ( int i = 0; i < data.enemiesID.Length; ++i )
		{
			idStr += data.enemiesID[i].ToString();
			if ( i < data.enemiesID.Length - 1 ) {	// 最後以外は間にカンマを挿入
				idStr += ",";
			}	
		}	
		obj.AddField( Coop2PTurnEndData.SYNC_ENEMY_ID, idStr );
		
		// 残りターン数のシリアライズデータ
		string turnStr = string.Empty;
		for ( int i = 0; i < data.enemiesTurn.Length; ++i )
		{
			turnStr += data.enemiesTurn[i].ToString();
			if ( i < data.enemiesTurn.Length - 1 ) {	// 最後以外は間にカンマを挿入
				turnStr += ",";
			}	
		}	
		obj.AddField( Coop2PTurnEndData.SYNC_ENEMY_TURN, turnStr );
		
		return base.Serialize(
					obj
				);
	}

	public static new Coop2PTurnEndModel Deserialize( JSONObject jsonObj )
	{
		
		Coop2PTurnEndModel model = new Coop2PTurnEndModel();
		Coop2PTurnEndData dat = model.data;


		dat.isDied = jsonObj.GetBool( Coop2PTurnEndData.RAID_IS_DIED,false );
		dat.isDeadAttr = ( int )jsonObj.GetInt( Coop2PTurnEndData.RAID_IS_DEAD_ATTR, 0 );
		dat.resurrectionCnt = jsonObj.GetInt( Coop2PTurnEndData.RAID_RESURRECTION_COUNT, 0 );
		dat.genreSelectorNo = jsonObj.GetInt( Coop2PTurnEndData.SYNC_GENRE_SELECTOR, 0 );

		// HP
		int eIdx = 0;
		// The break drops any entries past the array length, and a short string leaves the later
		// slots as the data object created them.
		string [] strArray = jsonObj.GetString( Coop2PTurnEndData.SYNC_ENEMY_HP, string.Empty ).Split(',');
		foreach ( string str in strArray )
		{
			if ( dat.enemiesHp.Length <= eIdx ) { break; }
			// A piece that does not parse, such as the single empty piece from a missing field,
			// sets that slot to 0, because TryParse writes 0 on failure.
			int.TryParse( str.Replace(",",string.Empty), out dat.enemiesHp[eIdx] );
			++eIdx;
		}
		// ID
		eIdx = 0;	// 配列数が異なることは無いはずなので初期化はせずそのまま
		strArray = jsonObj.GetString( Coop2PTurnEndData.SYNC_ENEMY_ID, string.Empty ).Split(',');
		foreach ( string str in strArray )
		{
			if ( dat.enemiesID.Length <= eIdx ) { break; }
			int.TryParse( str.Replace(",",string.Empty), out dat.enemiesID [eIdx] );
			++eIdx;
		}
		// 残りターン数
		eIdx = 0;	// 配列数が異なることは無いはずなので初期化はせずそのまま
		strArray = jsonObj.GetString( Coop2PTurnEndData.SYNC_ENEMY_TURN, string.Empty ).Split(',');
		foreach ( string str in strArray )
		{
			if ( dat.enemiesTurn.Length <= eIdx ) { break; }
			int.TryParse( str.Replace(",",string.Empty), out dat.enemiesTurn[eIdx] );
			++eIdx;
		}

		return model;
	}

}
