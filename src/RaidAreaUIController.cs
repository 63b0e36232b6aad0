/*
 * Keeps the raid area's UI objects in a list used as a stack, with the last entry being the
 * topmost. Registering a UI tells the current top to disable touch, and unregistering tells the
 * new top to enable it. These notices and state changes reach only entries that implement
 * RaidAreaUIInterface. OpenDialog puts a dialog on this stack and removes it when it closes.
 * Destroying the controller destroys every registered UI object.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 討伐エリア用UIコントローラ
/// </summary>
public class RaidAreaUIController : EL_Singleton<RaidAreaUIController>
{
    /// <summary>
    /// ダイアログ種別（ボタンの数）
    /// </summary>
    public static class DialogType
    {
        public const int OK = 1;
        public const int OK_CANCEL = 2;
    }

    public static class RaidAreaDialogType
    {
        /// <summary>
        /// Equal to OK_CANCEL, so it requests a two-button dialog.
        /// </summary>
        public const int TWO_BUTTON = DialogType.OK_CANCEL;
    }

    /// <summary>
    /// Registration order is kept, and the last item is the one treated as in front.
    /// </summary>
    private List<MonoBehaviour> m_UIList = new List<MonoBehaviour>();

    protected override void Initialize()
    {
    }

    /// <summary>
    /// ステートの変更
    /// </summary>
    /// <param name="currentType">新しいステート</param>
    /// <param name="prevType">前のステート</param>
    public void OnChangeAreaState(Type currentType, Type prevType)
    {
        // Each registered UI is notified in registration order, with the new state first and the
        // previous state second.
        foreach(var ui in m_UIList) {
            var m = ui as RaidAreaUIInterface;
            if(m != null) {
                m.OnChangeAreaState(currentType, prevType);
            }
        }
    }

    /// <summary>
    /// UIの登録
    /// </summary>
    /// <param name="ui"></param>
    public void RegisterUI(MonoBehaviour ui)
    {
        NotifyDisableTouchFirstStackUI();
        m_UIList.Add(ui);
    }

    /// <summary>
    /// UIの登録解除
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="notifyEnableTouch">最前面のUIにのタッチを有効にする通知を送るか</param>
    /// <returns>破棄UI</returns>
    public T UnRegisterUI<T>(bool notifyEnableTouch = true) where T : MonoBehaviour
    {
        // GetUI returns the earliest registered match, so with two UIs of type T only the first is
        // removed.
        T ui = GetUI<T>();
        if (ui != null)
        {
            m_UIList.Remove(ui);
            if (notifyEnableTouch)
            {
                NotifyEnableTouchFirstUI();
            }
        }
        return ui;
    }

    /// <summary>
    /// UIの登録解除して破棄
    /// 呼び出し継承先で更新処理をやっている場合、Destroyを使用するとフレーム毎処理が行われてしまう為、
    /// こちらを使用してください
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public void DestroyUI<T>() where T : MonoBehaviour
    {
        // UnRegisterUI already notifies when it removes something; the call below notifies the top
        // UI again, even when no UI of type T was registered.
        T ui = UnRegisterUI<T>();
        if(ui != null) {
            GameObject.Destroy(ui.gameObject);
        }

        NotifyEnableTouchFirstUI();
    }

    /// <summary>
    /// 指定した型のUIが登録されているか
    /// </summary>
    /// <param name="type">型</param>
    /// <returns>true/false</returns>
    public bool HasUIThisType(Type type)
    {
        var types = m_UIList.Select(o => o.GetType());
        // Compares exact runtime types, so a subclass of type does not count, unlike GetUI's is
        // check.
        return types.Contains(type);
    }

    /// <summary>
    /// 特定のUIを取得する
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetUI<T>() where T : MonoBehaviour
    {
        foreach(var ui in m_UIList) {
            if(ui is T) {
                return (T)ui;
            }
        }

        return null;
    }

    /// <summary>
    /// ダイアログの呼び出し
    /// </summary>
    /// <param name="type">ダイアログ種別</param>
    /// <param name="text">テキスト</param>
    /// <param name="header">ヘッダ</param>
    /// <param name="onCloseCompleted">閉じた後の処理</param>
    public void OpenDialog(int type, string text, string header, Action<int> onCloseCompleted)
    {

        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));

        DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
        manager.SetDialogInfo(type, header, text);
        manager.SetAutoDestroy(true);
        // On close, the dialog is unregistered first, which re-enables touch on the UI beneath it;
        // then the caller's callback receives the button result.
        manager.SetOnCloseCompleteDelegate(result => {
            this.UnRegisterUI<DialogManager>();
            if (onCloseCompleted != null) {
                onCloseCompleted(result);
            }
        });

        // Registered last, so the dialog becomes the top UI and the UI beneath it loses touch.
        this.RegisterUI(manager);
    }

    /// <summary>
    /// 一番上のUIにタッチを有効にする通知を送る
    /// </summary>
    private void NotifyEnableTouchFirstUI()
    {
        // With an empty list there is no UI to notify.
        if(m_UIList.Count > 0)
        {
            var ui = m_UIList.Last() as RaidAreaUIInterface;
            if(ui != null)
            {
                ui.OnEnableTouch();
            }
        }
    }

    /// <summary>
    /// 一番上のUIにタッチを無効にする通知を送る
    /// </summary>
    private void NotifyDisableTouchFirstStackUI()
    {
        if (m_UIList.Count > 0)
        {
            var ui = m_UIList.Last() as RaidAreaUIInterface;
            if(ui != null)
            {
                ui.OnDisableTouch();
            }
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    private void OnDestroy()
    {
        if(m_UIList != null) {
            // Null entries are skipped; the GameObject of each remaining UI is destroyed, and then
            // the list is emptied.
            foreach(var ui in m_UIList) {
                if(ui != null) {
                    GameObject.Destroy(ui.gameObject);
                }
            }
            m_UIList.Clear();
        }
    }
}
