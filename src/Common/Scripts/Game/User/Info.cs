/*
 * Runs the user's age check against the server and turns the outcome into an integer passed to a
 * callback: 1 when use is allowed, 2 when the community variant hits the child lock, and -1 on
 * failure or cancellation. Network errors open a retry dialog, and choosing retry re-runs the same
 * request with the same callback. An unregistered age leads through a notice dialog and an input
 * prefab to SetAge, then back into CheckAge. Every dialog is created by OpenDialog and configured
 * through the DialogManager singleton.
 */
using System;
using UnityEngine;

namespace Game.User
{
	/// <summary>
	/// 年齢確認の流れをまとめる
	/// </summary>
	public class Info
	{
		/// <summary>
		/// CheckAgeForCommunity の結果 (1:使える 2:年齢制限でコミュニティ機能を使えない -1:エラー)
		/// </summary>
		public enum AgeCommunityStatus
		{
			/// <summary>
			/// This is the value the community check passes to its callback when the child lock
			/// blocks community features.
			/// </summary>
			OVER_18 = 2,
		}

		private const string DIALOG_PREFAB = "Prefabs/System/Dialog";
		private const string AGE_PREFAB = "Prefabs/Tutorial/Age";

		public Info()
		{
		}

		public static void CheckAgeForCommunity(Action<int> onComplete)
		{
			NetworkRequestManager.GetInstance().CheckUserAge((result, community, charge) =>
			{
				// Turning GUI input back on before branching leaves it enabled on every path,
				// including retries.
				EL_Singleton<EX2D_GUIController>.I.enable = true;
				if (result < 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, retry =>
					{
						// A zero answer gives up with -1. Any other answer starts the whole check
						// again, so retries continue as long as the user keeps choosing them.
						if (retry == 0)
							onComplete(-1);
						else
							CheckAgeForCommunity(onComplete);
					}, 0);
				}
				else if (result == CheckUserAgeAction.RESULT_YET)
				{
					// The input flow finishes through CheckAge, so this path can end with 1 or -1
					// but never with 2.
					OpenAgeInput(onComplete);
				}
				else if (!community)
				{
					DialogManager dialog = OpenDialog("CHILD_LOCK_COMMUNITY");
					dialog.SetAutoDestroy(true);
					dialog.SetOnCloseCompleteDelegate(closeResult => onComplete(2));
				}
				else
				{
					onComplete(1);
				}
			});
		}

		public static void CheckAge(Action<int> onComplete)
		{
			NetworkRequestManager.GetInstance().CheckUserAge((result, community, charge) =>
			{
				if (result < 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, retry =>
					{
						if (retry == 0)
							onComplete(-1);
						else
							CheckAge(onComplete);
					}, 0);
				}
				else if (result == CheckUserAgeAction.RESULT_YET)
				{
					OpenAgeInput(onComplete);
				}
				else if (!community)
				{
					DialogManager dialog = OpenDialog("CHILD_LOCK");
					dialog.SetAutoDestroy(true);
					// Unlike the community variant, the child lock here ends with -1.
					dialog.SetOnCloseCompleteDelegate(closeResult => onComplete(-1));
				}
				else
				{
					onComplete(1);
				}
			});
		}

		public static void SetAge(int year, int month, Action<int> onComplete)
		{
			NetworkRequestManager.GetInstance().RequestSetUserAge(year, month, result =>
			{
				if (result >= 0)
				{
					OpenDialog("SYS_AGE_SET_AFTER").SetOnCloseCompleteDelegate(closeResult => onComplete(-1));
					return;
				}

				switch (result)
				{
				// Codes -1 to -3 show the age error dialog. Other negative codes fall to the
				// network retry dialog.
				case -3:
				case -2:
				case -1:
					DialogManager dialog = OpenDialog("TUTORIAL_AGE_ERROR");
					dialog.SetAutoDestroy(true);
					dialog.SetOnCloseCompleteDelegate(closeResult => onComplete(-1));
					break;
				default:
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, retry =>
					{
						if (retry == 0)
							onComplete(-1);
						else
							SetAge(year, month, onComplete);
					}, 0);
					break;
				}
			});
		}

		// 年齢未登録の場合、案内を出してから年齢入力画面を開く
		private static void OpenAgeInput(Action<int> onComplete)
		{
			OpenDialog("SYS_AGE_SET_BEFORE").SetOnCloseCompleteDelegate(closeResult =>
			{
				GameObject ageObject = UnityEngine.Object.Instantiate(Resources.Load(AGE_PREFAB)) as GameObject;
				ageObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
				ageObject.GetComponent<Age>().Open((ageResult, year, month) =>
				{
					// A negative result from the input screen ends the flow with -1 without
					// sending anything.
					if (ageResult < 0)
					{
						onComplete(-1);
						return;
					}
					SetAge(year, month, setResult =>
					{
						if (setResult < 0)
							onComplete(-1);
						else
							CheckAge(onComplete);
					});
				});
			});
		}

		private static DialogManager OpenDialog(string messageKey)
		{
			UnityEngine.Object.Instantiate(Resources.Load(DIALOG_PREFAB));
			DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
			// The message is looked up by key and shown without a title.
			dialog.SetDialogInfo(1, (string)null, GameString.GetString(messageKey));
			return dialog;
		}
	}
}
