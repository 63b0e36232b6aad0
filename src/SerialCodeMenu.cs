/*
 * Builds the serial-code screen from GameManager's serial data list, one SerialCodeList row per
 * entry, and handles the rows' callbacks. Pressing a row's code button locks the list and opens a
 * keyboard whose text goes back to that row. Pressing send locks the list and posts the campaign
 * id and code to the server. The server result picks a message dialog, a retrying network-error
 * dialog, or on success a message followed by a user-status refresh. Each path unlocks the list
 * through SetListEnable(true).
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SerialCodeMenu : MonoBehaviour
{
	// コード反映サーバー側処理結果
	private const int SUCCESS_CODE_ONE_SIDE = 2;	// シングルのみ
	/// <summary>
	/// Negative results are errors sorted by the switch in requestSend; -1 and any unlisted
	/// negative value reach its default branch and the network-error dialog, while zero or positive
	/// results count as success.
	/// </summary>
	public const int ERROR_CODE_SERVER = -1;
	public const int ERROR_CODE_ALREADY_OTHER = -2;
	public const int ERROR_CODE_ALREADY_MYSELF = -3;
	public const int ERROR_CODE_OVER = -4;
	public const int ERROR_CODE_NOTHING = -5;
	public const int ERROR_CODE_INVALID= -6;

	// ペア入力して、自上げ
	public const int ERROR_CODE_ALREADY_MYSELF_PAIR_CODE = -8;

	[SerializeField]
	private GameObject obj_swipe_parent;

	[SerializeField]
	private exSpriteFont text_not_found;

	/// <summary>
	/// Rows in creation order, so the index given to SetupInfo is also the row's position here; the
	/// keyboard and send callbacks look rows up by it.
	/// </summary>
	private List<SerialCodeList> mSerialCodeList = new List<SerialCodeList>();

	// 各リスト初期のY座標
	public float list_default_y = 120.0f;

	// 各リストの間隔
	public float list_line_height = 5.0f;

	// スワイプ可能な座標(Y)
	public float swipe_max_y_offset = -400.0f;

	void Start () 
	{
		BuildPage();
	}

	// ページの構築
	private void BuildPage()
	{
		// 説明などの取得
		List<SerialData> _serial_data_list = EL_Singleton<GameManager>.GetInstance().GetSerialDataList();
		// Running offset below list_default_y; each row adds its height 160 plus list_line_height
		// 5, so with the defaults rows sit at y 120, -45 and -210.
		float y_pos = 0.0f;

		// リスト
		for(int i = 0; i < _serial_data_list.Count; i++)
		{
			// Each row is a fresh instance of the SerialCodeList prefab placed under the swipe
			// parent, so swiping moves all rows together.
			var _list_pref = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SerialCode/SerialCodeList"))).GetComponent<SerialCodeList>();
			_list_pref.gameObject.transform.parent = obj_swipe_parent.transform;
			_list_pref.gameObject.transform.localPosition = new Vector3(0.0f, list_default_y - y_pos, -1.0f);
			_list_pref.SetupInfo( i ,_serial_data_list[ i ] , _serial_data_list[ i ].title , _serial_data_list[ i ].info, OnPressedCode, OnPressedSend );
			mSerialCodeList.Add(_list_pref);

			y_pos += _list_pref.GetHeight();
			y_pos += list_line_height;
		}

		// 取得可能なコードがない場合
		text_not_found.gameObject.SetActive(_serial_data_list.Count <= 0);

		// スワイプ情報
		EX2D_SwipeController.SwipeInfo _swipe_info = new EX2D_SwipeController.SwipeInfo();
		_swipe_info.target = this.obj_swipe_parent;
		// The scroll range is the content height minus 400, floored at 0: three rows give y_pos
		// 495 and pos_max.y 95, while two rows give 330 and 0, so the list cannot scroll.
		_swipe_info.pos_max = new Vector2(0.0f, Mathf.Max( 0.0f, y_pos + swipe_max_y_offset ));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(_swipe_info);
	}

	// コードボタンを押した
	private void OnPressedCode(int index, string code, int inputLen)
	{
		// 一覧のスワイプを禁止
		SetListEnable( false );
		
		// キーボードを作成
		GameObject obj_keyboard = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Keyboard")));
		// The keyboard is parented to the menu rather than to the swipe parent, so swiping does
		// not move it.
		obj_keyboard.transform.parent = base.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo _openInfo = new Keyboard.OpenInfo();
		_openInfo.default_text = code;
		// Input is limited to the row's inputLen and starts from the text already shown in that
		// row.
		_openInfo.text_length_max = inputLen;
		_openInfo.type = TouchScreenKeyboardType.ASCIICapable;
		// Whatever RESULT the keyboard reports, the returned text replaces the code of the row at
		// the captured index; the keyboard is then destroyed and the list unlocked.
		obj_keyboard.GetComponent<Keyboard>().Open(_openInfo, (Keyboard.RESULT result, string _text) => {
			this.mSerialCodeList[index].SetCode(_text);
			
			// キーボードを削除する
			UnityEngine.Object.Destroy(obj_keyboard);
			
			// 一覧のスワイプを許可
			SetListEnable( true );
		}, null);
	}

	// 送信ボタンを押した
	private void OnPressedSend(int index, int campaignId, string code)
	{
		// Buttons and swipe stay off until a dialog raised by requestSend closes, so no row can
		// send again while the request is pending.
		SetListEnable(false);
		requestSend( index, campaignId, code );
	}

	/// <summary>
	/// SendButton押した時のサーバー通信
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="campaignId">Campaign identifier.</param>
	/// <param name="code">Code.</param>
	private void requestSend(int index, int campaignId, string code)
	{
		NetworkRequestManager.GetInstance().requestInputSerial(campaignId,code, delegate(int result)
		{
			switch(result)
			{
			    // Both "already used" results show the same message.
			    case ERROR_CODE_ALREADY_OTHER:
			    case ERROR_CODE_ALREADY_MYSELF:
			    {
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogData.STYLE.OK_ONLY, null, GameString.GetString("SERIAL_CODE_ERROR_ALREADY"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
					{
						SetListEnable(true);
					});
				}break;
			    case ERROR_CODE_OVER:
				{
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogData.STYLE.OK_ONLY, null, GameString.GetString("SERIAL_CODE_ERROR_OVER"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
					{
						SetListEnable(true);
					});
				}break;
			    case ERROR_CODE_NOTHING:
				{
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogData.STYLE.OK_ONLY, null, GameString.GetString("SERIAL_CODE_ERROR_UNDER"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
					{
						SetListEnable(true);
					});
				}break;
				case ERROR_CODE_ALREADY_MYSELF_PAIR_CODE:
				case ERROR_CODE_INVALID:
				{
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogData.STYLE.OK_ONLY, null, GameString.GetString("SERIAL_CODE_ERROR_INVALID"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
					{
						SetListEnable(true);
					});
				}break;
				// Network failures get a retry dialog: a close value of 0 unlocks the list, any
				// other value resends with the same index, campaign id and code.
				default:	// ネットワークエラー時の処理
				{
					if(result < 0)
					{
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogData.STYLE.RETRY, result, delegate(int _result)
						{
							if(_result == 0)
							{
								SetListEnable(true);
							} else
							{
								requestSend( index, campaignId, code ); // リトライ
							}
						}, 0);
					} else
					{
						// コードをクリア
						mSerialCodeList[ index ].SetCode(string.Empty);

						// 特殊な処理
						string _successString = string.Empty;
						// Result 2 selects the one-sided success text, any other non-negative
						// result the general one; either is formatted with 0 as its {0} argument.
						if(result == SUCCESS_CODE_ONE_SIDE){
							_successString = GameString.GetString("SERIAL_CODE_SUCCESS_ONE_SIDE");
						} else {
							_successString = GameString.GetString("SERIAL_CODE_SUCCESS");
						}
						
						Instantiate(Resources.Load("Prefabs/System/Dialog"));
						EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogData.STYLE.OK_ONLY, null, String.Format(_successString, 0));
						EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
						EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
						{

                            // After the success dialog closes, the player's status is fetched
                            // again; the list stays locked until OnUserStatusDataComplete
                            // finishes.
                            EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(this.OnUserStatusDataComplete);


                        });
					}
				}break;
			}
		});
	}

    /// <summary>
    /// Success unlocks the list; a network error offers a retry where a close value of 0 unlocks
    /// the list and any other value repeats the status request with this same handler.
    /// </summary>
    void OnUserStatusDataComplete(int result) {
        // ネットワークエラー時の処理
        if( result < 0 )
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogData.STYLE.RETRY, result, delegate(int _result) {
                if (_result == 0) {
                    SetListEnable( true );
                } else {
                    EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(this.OnUserStatusDataComplete);
                }
            }, 0);
        } else {
            SetListEnable( true );
        }
    }

	// ボタンの有効/無効設定
	public void SetButtonEnable(bool isEnable)
	{
		for(int i = 0; i < mSerialCodeList.Count; i++)
		{
			mSerialCodeList[i].SetButtonEnable(isEnable);
		}
	}

	// ボタン/スワイプ可能の有効/無効設定
	public void SetListEnable(bool isEnable)
	{
		// Buttons and swipe always change together, so each locking step must be matched by a
		// later SetListEnable(true).
		SetButtonEnable( isEnable );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( isEnable, gameObject );
	}
}
