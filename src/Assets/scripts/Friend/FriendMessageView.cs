/*
 * Shows one page of the message thread with a single friend, lets the player type and send a
 * message, and moves between pages. BuildPage reads the page cached in FriendManager, replaces the
 * previous rows with one prefab per message, and resets text_state. Update then lays the rows out
 * on a later frame, using their measured heights, and sets the swipe range. Sending runs keyboard
 * text, then a yes/no dialog, the network request, a result dialog, a reload of page 1 and a
 * rebuild. ChangeState disables all five buttons whenever state is not NONE, and the send and
 * arrow handlers also return early unless state is NONE.
 */
using UnityEngine;

public class FriendMessageView : MonoBehaviour
{
    [SerializeField]
    private SysFontText text_field;
    
    /// <summary>
    /// Holds the text last returned by the keyboard. It is cleared only after a send is followed by
    /// a successful reload.
    /// </summary>
    private string text_message = string.Empty;

    /// <summary>
    /// Non-null while a keyboard is open, which stops OnPressedTextField from opening a second one.
    /// </summary>
    private GameObject obj_keyboard;

    [SerializeField]
    private GameObject obj_page;
    [SerializeField]
    private SysFontText text_page;
    [SerializeField]
    private GameObject obj_arrow_l;
    [SerializeField]
    private GameObject obj_arrow_r;

    [SerializeField]
    private GameObject swipe_target;

    [SerializeField]
    private EX2D_Button button_back;
    [SerializeField]
    private EX2D_Button button_text_field;
    [SerializeField]
    private EX2D_Button button_text_field_send;
    [SerializeField]
    private EX2D_Button button_arrow_l;
    [SerializeField]
    private EX2D_Button button_arrow_r;
    
    private FriendData friend_data;

    /// <summary>
    /// Any value other than NONE means a keyboard, send flow or page request is pending.
    /// </summary>
    private enum STATE
    {
        NONE,
        INPUT,
        SEND,
        REQ,
    }
    private STATE state;

    /// <summary>
    /// INIT waits one frame after BuildPage, WAIT lays the rows out once, and VIEW does nothing.
    /// </summary>
    private enum TEXT_STATE
    {
        INIT,
        WAIT,
        VIEW,
    }
    private TEXT_STATE text_state;

    /// <summary>
    /// Parallel to the current page's data_list. It is null until the first BuildPage.
    /// </summary>
    private GameObject[] obj_list;

    public float list_default_y = 120.0f;
    public float list_line_height = 5.0f;
    public float swipe_max_y_offset = -400.0f;

    /// <summary>
    /// Set in OnSendMessageComplete and read only there.
    /// </summary>
    private int message_result;
    
    void Start()
    {
        BuildPage();
    }

    private void BuildPage()
    {
        int i;

        // The null check covers the first build, when no rows exist yet.
        for (i = 0; obj_list != null && i < obj_list.Length; i++)
        {
            Destroy(obj_list[i]);
            obj_list[i] = null;
        }

        FriendManager.MessageInfo message_info = EL_Singleton<FriendManager>.GetInstance().GetMessageInfo();

        FriendData f_data = EL_Singleton<FriendManager>.GetInstance().GetDetailFriendData();
        // The unread count is read and then zeroed, so unread marks appear only on the first build
        // after opening the thread and not after paging or sending.
        int no_read_num = f_data.noReadNum;
        f_data.noReadNum = 0;

        obj_page.SetActive(message_info.data_list.Count > 0);
        text_page.Text = message_info.page_now + "/" + message_info.page_max;
        // With page 1 of 3 only the right arrow shows; with page 3 of 3 only the left arrow shows.
        obj_arrow_l.SetActive(message_info.page_now > 1);
        obj_arrow_r.SetActive(message_info.page_now < message_info.page_max);

        obj_list = new GameObject[message_info.data_list.Count];

        float add_height = 0.0f;
        for (i = 0; i < message_info.data_list.Count; i++)
        {
            FriendMessageData d = (FriendMessageData)message_info.data_list[i];

            // Messages whose sender is the local user get the "my message" prefab and are never
            // marked as unread.
            bool is_mine = d.fromUserId == AbstractNetworkAction.userId;

            string path = is_mine ? "Prefabs/Friend/FriendMyMessageList" : "Prefabs/Friend/FriendMessageList";
            Object item = Resources.Load(path);
            obj_list[i] = (GameObject)Instantiate(item);
            obj_list[i].transform.parent = swipe_target.transform;
            // add_height never changes, so every row starts at list_default_y; the real stacking
            // happens in Update.
            obj_list[i].transform.localPosition = new Vector3(0, list_default_y - add_height, -1.0f);

            // texture_array is indexed in step with data_list. The unread flag goes to rows in the
            // first no_read_num positions, and no_read_num is decremented for the player's own
            // rows too. For example, with a count of 2 and rows [friend, mine, friend], only row 0
            // is flagged.
            obj_list[i].GetComponent<FriendMessageList>().Setup(d, message_info.texture_array[i], !is_mine, (!is_mine) && (no_read_num > 0));

            no_read_num--;
        }

		// Restarting at INIT makes Update redo the layout for the new rows.
		text_state = TEXT_STATE.INIT;
    }

    void Update()
    {
		switch(text_state) {
		case TEXT_STATE.INIT:
			// INIT only advances, so the layout runs on the frame after BuildPage rather than
			// inside it.
			text_state = text_state + 1;
			break;
		case TEXT_STATE.WAIT:
			{
				float height_total = 0.0f;
				// Rows stack downward from list_default_y. For example, with heights 40 and 60 and
				// a gap of 5, row 0 sits at 120, row 1 at 75, and height_total ends at 110.
				for (int i = 0; i < obj_list.Length; i++) {
					obj_list[i].transform.localPosition = new Vector3(0, list_default_y - height_total, -1.0f);
					FriendMessageList fm_list = obj_list[i].GetComponent<FriendMessageList>();
					fm_list.UpdateHeight();
					height_total += fm_list.GetHeight();
					height_total += list_line_height;
				}
				
				Vector3 swipe_target_position = swipe_target.transform.localPosition;
				// Scrolls back to the top whenever the list is rebuilt.
				swipe_target_position.y = 0.0f;
				swipe_target.transform.localPosition = swipe_target_position;
				
				EX2D_SwipeController.SwipeInfo swipe_info = new EX2D_SwipeController.SwipeInfo();
				swipe_info.target = swipe_target;
				// The swipe range is the total height plus the offset, clamped at zero. A total of
				// 110 gives 0 (no scrolling), and a total of 700 gives 300.
				swipe_info.pos_max = new Vector2(0, System.Math.Max(0.0f, height_total + swipe_max_y_offset));
				EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipe_info);
			}
			text_state = text_state + 1;
			break;
		case TEXT_STATE.VIEW:
			break;
		}
    }

    private void OnBackButton(EX2D_Button button)
    {
        // Back is ignored while the profile view is enabled.
        if (ProfileManager.isEnable())
        {
            return;
        }

        EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MESSAGE, false);
    }

    private void OnPressedSendMessage()
    {
        if (state != STATE.NONE)
        {
            return;
        }

        // Pressing send with empty text only plays the cancel sound.
        if (text_message.Length <= 0)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            return;
        }

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        // SEND keeps every button disabled until the reload in OnMessageEndComplete finishes.
        ChangeState(STATE.SEND);

        Object item = Resources.Load("Prefabs/System/Dialog");
        Instantiate(item);
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("FRIEND_MESSAGE_CONF"));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnMessageConfirmComplete);
    }

    private void OnMessageConfirmComplete(int result)
    {
        // 1 is taken as "yes"; any other result cancels and re-enables the buttons.
        if (result != 1)
        {
            ChangeState(STATE.NONE);
            return;
        }

        // The message goes to exactly one recipient, the friend whose details are shown.
        int[] friend_user_ids = new int[] { EL_Singleton<FriendManager>.GetInstance().GetDetailFriendData().userId };
        NetworkRequestManager.GetInstance().requestSendMessage(friend_user_ids, text_message, OnSendMessageComplete);
    }

    private void OnSendMessageComplete(int _result)
    {
        message_result = _result;
        // A negative result shows the error text. Both branches close into OnMessageEndComplete,
        // so the page reloads even after a failed send.
        if (message_result < 0)
        {
            Object item = Resources.Load("Prefabs/System/Dialog");
            Instantiate(item);
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_MESSAGE_ERROR"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnMessageEndComplete);
        } else {
            Object item = Resources.Load("Prefabs/System/Dialog");
            Instantiate(item);
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FRIEND_MESSAGE_SUCCESS"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnMessageEndComplete);

            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SendMessage, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    private void OnMessageEndComplete(int result)
    {
        // Reloads page 1 whatever the send result. The state returns to NONE before the result is
        // checked. A reload failure ends in the FATAL scene once its dialog closes. Success clears
        // the typed text and rebuilds the rows.
        EL_Singleton<FriendManager>.GetInstance().RequestListMessage(1, delegate (int _result)
        {
            ChangeState(STATE.NONE);

            if (_result < 0)
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, _result, delegate (int __result)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }, 0);
            }
            else
            {
                text_message = string.Empty;
                text_field.Text = string.Empty;

                BuildPage();
            }
        });
    }

    private void OnPressedArrowL()
    {
        if (state != STATE.NONE)
        {
            return;
        }

        // REQ holds the buttons disabled until the page request answers.
        ChangeState(STATE.REQ);

        FriendManager.MessageInfo m = EL_Singleton<FriendManager>.GetInstance().GetMessageInfo();
        EL_Singleton<FriendManager>.GetInstance().RequestListMessage(m.page_now - 1, delegate (int result)
        {
            ChangeState(STATE.NONE);
            if (result < 0)
            {
                // A failed page request shows the error but keeps the current page and scene, with
                // no rebuild.
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null, 0);
            }
            else
            {
                BuildPage();
            }
        });

    }

    private void OnPressedArrowR()
    {
        if (state != STATE.NONE)
        {
            return;
        }

        ChangeState(STATE.REQ);

        FriendManager.MessageInfo m = EL_Singleton<FriendManager>.GetInstance().GetMessageInfo();
        EL_Singleton<FriendManager>.GetInstance().RequestListMessage(m.page_now + 1, delegate (int result)
        {
            ChangeState(STATE.NONE);
            if (result < 0)
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null, 0);
            }
            else
            {
                BuildPage();
            }
        });
    }

    private void OnPressedTextField(EX2D_Button button)
    {
        if (obj_keyboard != null)
        {
            return;
        }

        // INPUT disables every button while the keyboard is open.
        ChangeState(STATE.INPUT);

        Object item = Resources.Load("Prefabs/System/Keyboard");
        obj_keyboard = (GameObject)Instantiate(item);
        obj_keyboard.transform.parent = transform;
        obj_keyboard.transform.localPosition = Vector3.zero;

        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        // The keyboard opens with the previously typed text, limited to 512 characters across
        // multiple lines.
        info.default_text = text_message;
        info.text_length_max = 512;
        info.multiline = true;
        obj_keyboard.GetComponent<Keyboard>().Open (info, delegate (Keyboard.RESULT result, string _text)
        {
            // Whatever RESULT the keyboard returns, its text replaces both text_message and the
            // field, and then the keyboard object is destroyed.
            ChangeState(STATE.NONE);

            text_message = _text;
            text_field.Text = _text;

            Destroy(obj_keyboard);
            obj_keyboard = null;
        }, null);
    }

    /// <summary>
    /// NONE enables all five buttons and any other state disables all of them.
    /// </summary>
    private void ChangeState(STATE _state)
    {
        state = _state;
        switch (state)
        {
            case STATE.NONE:
            {
                button_back.ButtonEnable = true;
                button_text_field.ButtonEnable = true;
                button_text_field_send.ButtonEnable = true;
                button_arrow_l.ButtonEnable = true;
                button_arrow_r.ButtonEnable = true;
            }
            break;
            default:
            {
                button_back.ButtonEnable = false;
                button_text_field.ButtonEnable = false;
                button_text_field_send.ButtonEnable = false;
                button_arrow_l.ButtonEnable = false;
                button_arrow_r.ButtonEnable = false;
            }
            break;
        }
    }
}
