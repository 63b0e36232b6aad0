/*
 * Requests images from the server through several entry points that wrap request actions in tasks,
 * run them as coroutines on gameObject and report through callbacks supplied by the caller. Each
 * batch method keeps locals that every completion callback captures and shares: a completion
 * counter, a success counter and an error code chosen by priority. When the counter reaches the
 * expected total, a check method does one of three things: it finishes the batch, schedules an
 * automatic retry, or returns an error code that the caller turns into a dialog.
 * requestImageStatus (or requestNoErrorImageStatus) moves through 0, 1 and 2 as a call starts,
 * launches its tasks and finishes. The successive variant keeps its state in fields instead of
 * locals, so it can be canceled and retried in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using IteratorTasks;

/// <summary>
/// サーバへのデータリクエストを管理するクラス
/// </summary>
public partial class NetworkRequestManager
{
    /// <summary>
    /// サーバにイメージデータのリクエストを投げる
    /// </summary>
    /// <returns>リクエストに失敗しても true を返す</returns>
    public bool requestImageData(
        ArrayList imageDataList, 
        int imageSizeType, 
        CreateImageRequest createImageRequest,
        SetImage setImage,
        RecieveImage recieveImage,
        ImageRequestDelegate imageRequestDelegate,
        int reqRetryCnt = 0 )
    {
		// A null or empty list finishes at once: the status goes to 2 and the delegate gets -20000
		// before false is returned, so the caller still receives a callback.
		if (imageDataList == null || imageDataList.Count <= 0) {
			requestImageStatus = 2;
			imageRequestDelegate(-20000);
			return (false);
		}

		requestImageStatus = 0;

		// imageTasks is sized to the full list, so the slots for skipped items stay null. index
		// counts finished callbacks, retrievedCnt counts textures that arrived, and exception
		// holds the code kept by GetImageExceptionFromPrio. All three are captured and shared by
		// every callback of this call.
		Task[] imageTasks = new Task[imageDataList.Count];
		int index = 0;
		int retrievedCnt = 0;
		int exception = 0;
		int reqCnt = 0;

		// Cleared for each call, so the message posted with an error report starts empty for this
		// round.
		m_strImageRecvFailedNotFound = string.Empty;

		for (int count = 0; count < imageDataList.Count; count++) {
			RequestImageAction requestImageAct = createImageRequest (imageDataList [count], imageSizeType);

			// A null action adds to reqCnt and is left out of the expected total. For example, 5
			// items with 1 null give a total of 4, so the fourth callback triggers the final
			// check.
			if (requestImageAct == null) {
				reqCnt++;
				continue;
			}

			requestImageAct.index = count;

			// requestImageAct is declared inside the loop, so each callback below captures its own
			// request and not the last one built.
			Task<WWW> networkTask = new Task<WWW> (requestImageAct.WaitForNetworkConnection);
			Task imageTask = networkTask.OnComplete (
				delegate(Task<WWW> w) {
					if (requestImageAct != null && requestImageAct.imgTexture == null || w.Error != null) {

						// Only a task error updates exception. A texture that is missing without
						// any error leaves exception unchanged and shows up later as a
						// retrievedCnt mismatch.
						if (w.Error != null){
							requestImageStatus = ExceptionHandler (w.Error);
							exception = GetImageExceptionFromPrio (exception, requestImageStatus);

							//######## CACHEERROR THERE IS NO 'NOT FOUND TEXTURE' ERROR
							if (requestImageAct.imgName == ".png" || requestImageAct.imgName == string.Empty) {
								if (exception == -1119) {
									//exceptionを内部エラーにしておく
									exception = -1120;
								}
							}
						}

						// Even in the failure branch, a texture that did arrive is still applied,
						// provided the action retried fewer than 2 times and the code so far is 0
						// or -1121.
						if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
							if (exception == 0 || exception == -1121) {
								setImage (1, requestImageAct.imgTexture, imageDataList [requestImageAct.index], imageSizeType, recieveImage);
								if (requestImageAct.imgTexture != null) {
									retrievedCnt++;
								}
							}
						}
					} else {
						setImage (1, requestImageAct.imgTexture, imageDataList [requestImageAct.index], imageSizeType, recieveImage);
						if (requestImageAct.imgTexture != null) {
							retrievedCnt++;
						}
					}

					// The counters go to the check by ref. When the check schedules a retry it
					// increments reqRetryCnt first, so the retry lambda passes the new count. For
					// example, the first round runs with 0, the retries run with 1 and then 2, and
					// the round after that returns an error instead of retrying.
					int result = checkImageRecieveResult (ref index, ref retrievedCnt, imageDataList.Count - reqCnt, ref requestImageStatus, ref imageRequestDelegate, ref reqRetryCnt, exception,
						() => {
							requestImageData (imageDataList, imageSizeType, createImageRequest, setImage, recieveImage, imageRequestDelegate, reqRetryCnt);
						});

					if (result != 0) {
						// -1121 shows an OK dialog and then finishes with status 2. Any other code
						// posts a report when it is -1119 or -1120 and then asks YES/NO: NO
						// switches to the FATAL scene, and YES restarts the whole list.
						if (result == -1121) {
							EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_OK, -1121, (int _result) => {
								requestImageStatus = 2;
								imageRequestDelegate (requestImageStatus);
							}, 0);
						} else {
							if (result == -1119 || result == -1120) {
								EL_Singleton<AsyncManager>.GetInstance ().PostSubData (AsyncManager.PostType.IMAGE_ERROR, result.ToString () + "-1, Message:" + m_strImageRecvFailedNotFound);
							}
							EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_YESNO, result, (int _result) => {
								if (_result == DialogManager.RESULT_NO) {
									EL_Singleton<GameManager>.GetInstance ().ChangeScene (GameManager.SceneState.FATAL);
								} else {
									// The check reset reqRetryCnt to 0 before it returned the
									// error, so YES starts a fresh series of up to two automatic
									// retries.
									requestImageData (imageDataList, imageSizeType, createImageRequest, setImage, recieveImage, imageRequestDelegate, reqRetryCnt);
								}
							}, -1);
						}
					}
				});
			imageTasks [count] = imageTask;
		}

		// When no item produced a request, false is returned with no callback and the status still
		// at 0.
		if (reqCnt == imageDataList.Count) {
			return (false);
		}

		if (imageTasks.Length > 0 && imageTasks != null) {
			requestImageStatus = 1;
			// Null slots from skipped items are dropped so WhenAll only gets real tasks. Returning
			// true means the result arrives later through the delegate.
			gameObject.StartCoroutine (IteratorTasks.Task.WhenAll (Array.FindAll (imageTasks, t => t != null)));
			return (true);
		}
		return (false);
    }

	/// <summary>
	/// Called once per completed image. While the success count differs from the total, the status
	/// is set to NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR. On the last completion it decides the
	/// outcome: success calls the delegate with status 2, a failure retries while reqRetryCnt is
	/// below 2, and otherwise a nonzero code is returned. A return of 0 leaves nothing for the
	/// caller to do.
	/// </summary>
	public int checkImageRecieveResult(ref int index, ref int retrievedCount, int totalImgCount, ref int requestImageStatus, ref ImageRequestDelegate imageRequestDelegate, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry)
	{
		if (retrievedCount != totalImgCount) {
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}

		if (++index >= totalImgCount) {
			bool isFailed = retrievedCount != totalImgCount || exception != 0;
			if (isFailed) {
				if (reqRetryCnt < 2) {
					reqRetryCnt++;
					onRetry ();
					return 0;
				}
				reqRetryCnt = 0;
				// -1114 is the default for a failed round. -1121 is returned as it is, while
				// -1119, the timeout code and -1120 pass through. For example, exception 0 with 3
				// of 4 images retrieved after two retries gives -1114.
				int errorCode = -1114;
				if (exception == -1121) {
					return exception;
				}
				if (exception == -1119 || exception == NETWORKREQUESTSTATUS_TIMEOUT || exception == -1120) {
					errorCode = exception;
				}
				return errorCode;
			}
			requestImageStatus = 2;
			imageRequestDelegate (requestImageStatus);
		}
		return 0;
	}

	/// <summary>
	/// The list overload only copies to an array and forwards, so both overloads share one retry
	/// path.
	/// </summary>
	public void requestImagesByPath(List<string> imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0, bool needReadable = false)
	{
		requestImagesByPath (imagePathArray.ToArray (), recievedAllTextures, reqRetryCnt, needReadable);
	}

	public void requestImagesByPath(string[] imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0, bool needReadable = false)
	{
		// imagePathArray must not be null. An empty array finishes at once with -20000 and a null
		// texture array.
		if (imagePathArray.Length <= 0) {
			requestImageStatus = 2;
			recievedAllTextures (-20000, null);
			return;
		}

		requestImageStatus = 0;
		int imageCount = imagePathArray.Length;
		int retrievedCount = 0;
		int index = 0;
		int exception = 0;
		Task[] imageTasks = new Task[imageCount];
		// texture2DList keeps the input order, because each result is written at its action's
		// index whatever order the tasks finish in.
		Texture2D[] texture2DList = new Texture2D[imageCount];

		m_strImageRecvFailedNotFound = string.Empty;

		for (int count = 0; count < imagePathArray.Length; count++) {
			RequestImageAction requestImageAct = new RequestImageAction ();
			requestImageAct.setImagePath (imagePathArray [count]);
			requestImageAct.index = count;
			requestImageAct.needReadable = needReadable;
			// The action is built here from the path, and its request is started before the task
			// wraps WaitForNetworkConnection. needReadable is set first so that it applies to that
			// request.
			requestImageAct.request2Server ();

			Task imageTask = new Task<WWW> (requestImageAct.WaitForNetworkConnection);
			imageTask.OnComplete ((Task t) => {
				if (requestImageAct != null && requestImageAct.imgTexture == null || t.Error != null) {
					if (t.Error != null) {
						requestImageStatus = ExceptionHandler (t.Error);
						exception = GetImageExceptionFromPrio (exception, requestImageStatus);
						if (requestImageAct.imgName == ".png" || requestImageAct.imgName == string.Empty) {
							if (exception == -1119) {
								exception = -1120;
							}
						}
					}

					// A texture that arrived within 2 retries is kept. Otherwise, unless the task
					// was canceled, the slot gets RequestImageAction.getDummyTexture(). The dummy
					// is not counted in retrievedCount, so the round still counts as failed.
					if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
						texture2DList [requestImageAct.index] = requestImageAct.imgTexture;
						if (requestImageAct.imgTexture != null) {
							retrievedCount++;
						}
					} else if (!imageTask.IsCanceled) {
						texture2DList [requestImageAct.index] = RequestImageAction.getDummyTexture ();
					}
				} else {
					texture2DList [requestImageAct.index] = requestImageAct.imgTexture;
					if (requestImageAct.imgTexture != null) {
						retrievedCount++;
					}
				}

				// Same flow as checkImageRecieveResult, except that the texture array is passed to
				// the callback and -1115 is the default failure code.
				int result = checkAndResult (ref index, ref retrievedCount, imagePathArray.Length, ref requestImageStatus, ref texture2DList, ref recievedAllTextures, ref reqRetryCnt, exception,
					() => {
						requestImagesByPath (imagePathArray, recievedAllTextures, reqRetryCnt, needReadable);
					});

				if (result != 0) {
					if (result == -1121) {
						// On -1121 the caller still receives the partly filled array, including
						// any dummy textures, once the OK dialog is closed.
						EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_OK, result, (int _result) => {
							requestImageStatus = 2;
							recievedAllTextures (requestImageStatus, texture2DList);
						}, 0);
					} else {
						if (result == -1119 || result == -1120) {
							// The "-2" suffix, like "-1", "-3" and "-4" in the other methods,
							// tells which request method posted the report.
							EL_Singleton<AsyncManager>.GetInstance ().PostSubData (AsyncManager.PostType.IMAGE_ERROR, result.ToString () + "-2, Message:" + m_strImageRecvFailedNotFound);
						}
						EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_YESNO, result, (int _result) => {
							if (_result == DialogManager.RESULT_NO) {
								EL_Singleton<GameManager>.GetInstance ().ChangeScene (GameManager.SceneState.FATAL);
							} else {
								requestImagesByPath (imagePathArray, recievedAllTextures, reqRetryCnt, needReadable);
							}
						}, -2);
					}
				}
			});
			imageTasks [count] = imageTask;
		}

		if (imageTasks.Length > 0) {
			requestImageStatus = 1;
			gameObject.StartCoroutine (IteratorTasks.Task.WhenAll (imageTasks));
		}
	}

	public void requestImagesByPathWithoutDialog(List<string> imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0)
	{
		requestImagesByPathWithoutDialog (imagePathArray.ToArray (), recievedAllTextures, reqRetryCnt);
	}

	/// <summary>
	/// This variant tracks no errors, retries or status per image. Each completion stores whatever
	/// texture the action holds, possibly null, and the last one calls back with status 2. It
	/// writes requestNoErrorImageStatus and never requestImageStatus.
	/// </summary>
	public void requestImagesByPathWithoutDialog(string[] imagePathArray, RecievedAllTextures recievedAllTextures, int reqRetryCnt = 0)
	{
		if (imagePathArray.Length <= 0) {
			requestNoErrorImageStatus = 2;
			recievedAllTextures (-20000, null);
			return;
		}

		requestNoErrorImageStatus = 0;
		int imageCount = imagePathArray.Length;
		int index = 0;
		Task[] imageTasks = new Task[imageCount];
		Texture2D[] texture2DList = new Texture2D[imageCount];

		for (int count = 0; count < imagePathArray.Length; count++) {
			TipsImageAction requestImageAct = new TipsImageAction ();
			requestImageAct.setImagePath (imagePathArray [count]);
			requestImageAct.index = count;
			requestImageAct.request2Server ();

			Task imageTask = new Task<WWW> (requestImageAct.WaitForNetworkConnection);
			imageTask.OnComplete ((Task t) => {
				texture2DList [requestImageAct.index] = requestImageAct.imgTexture;
				// index is shared by all callbacks of this call, so whichever image finishes last
				// fires the result.
				if (++index >= imagePathArray.Length) {
					requestNoErrorImageStatus = 2;
					recievedAllTextures (requestNoErrorImageStatus, texture2DList);
				}
			});
			imageTasks [count] = imageTask;
		}

		if (imageTasks.Length > 0) {
			requestNoErrorImageStatus = 1;
			gameObject.StartCoroutine (IteratorTasks.Task.WhenAll (imageTasks));
		}
	}

	/// <summary>
	/// Only makes sure the images are fetched: onFinished gets a status or an error code, never
	/// textures. Empty input reports 0 at once.
	/// </summary>
	public void requestCacheImagesByPath(string[] imagePathArray, ImageCacheFinished onFinished, int reqRetryCnt = 0)
	{
		if (imagePathArray.Length <= 0) {
			requestImageStatus = 2;
			onFinished (0);
			return;
		}

		requestImageStatus = 0;
		int retrievedCount = 0;
		int index = 0;
		int exception = 0;

		m_strImageRecvFailedNotFound = string.Empty;

		List<Task> imageTasks = new List<Task> ();
		List<string> requestImagePathList = new List<string> ();

		for (int count = 0; count < imagePathArray.Length; count++) {
			RequestCacheImageAction requestImageAct = new RequestCacheImageAction ();
			string imagePath = imagePathArray [count];
			requestImageAct.setImagePath (imagePath);
			requestImageAct.index = count;
			requestImageAct.request2Server ();

			// Actions that are already finished right after request2Server are skipped and not
			// counted. Only pending paths go into requestImagePathList, whose count is the
			// expected total.
			if (requestImageAct.isFinished) {
				continue;
			}

			requestImagePathList.Add (imagePath);

			Task imageTask = new Task<WWW> (requestImageAct.WaitForNetworkConnection);
			imageTask.OnComplete ((Task t) => {
				if (requestImageAct != null && requestImageAct.imgTexture == null || t.Error != null) {
					if (t.Error != null) {
						requestImageStatus = ExceptionHandler (t.Error);
						exception = GetImageExceptionFromPrio (exception, requestImageStatus);
						if (requestImageAct.imgName == ".png" || requestImageAct.imgName == string.Empty) {
							if (exception == -1119) {
								exception = -1120;
							}
						}
					}

					// A failure still counts as retrieved while the action retried fewer than 2
					// times, even without a texture. Only an action past that limit leaves the
					// count short.
					if (requestImageAct.retryCount < 2) {
						retrievedCount++;
					}
				} else {
					retrievedCount++;
				}

				// A retry passes the original imagePathArray, so images finished by then are
				// skipped again by the isFinished check.
				int errorCode = checkAndResultCache (ref index, ref retrievedCount, requestImagePathList.Count, ref requestImageStatus, ref onFinished, ref reqRetryCnt, exception,
					() => {
						requestCacheImagesByPath (imagePathArray, onFinished, reqRetryCnt);
					});

				if (errorCode != 0) {
					if (errorCode == -1121) {
						EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_OK, errorCode, (int _result) => {
							requestImageStatus = 2;
							// Unlike the other methods, onFinished receives the code -1121 itself
							// here rather than status 2.
							onFinished (errorCode);
						}, 0);
					} else {
						if (errorCode == -1119 || errorCode == -1120) {
							EL_Singleton<AsyncManager>.GetInstance ().PostSubData (AsyncManager.PostType.IMAGE_ERROR, errorCode.ToString () + "-3, Message:" + m_strImageRecvFailedNotFound);
						}
						EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_YESNO, errorCode, (int _result) => {
							if (_result == DialogManager.RESULT_NO) {
								EL_Singleton<GameManager>.GetInstance ().ChangeScene (GameManager.SceneState.FATAL);
							} else {
								requestCacheImagesByPath (imagePathArray, onFinished, reqRetryCnt);
							}
						}, -3);
					}
				}
			});
			imageTasks.Add (imageTask);
		}

		if (imageTasks.Count > 0) {
			requestImageStatus = 1;
			gameObject.StartCoroutine (IteratorTasks.Task.WhenAll (imageTasks.ToArray ()));
		} else {
			onFinished (2);
		}
	}

	/// <summary>
	/// Chooses which error code to keep across callbacks: the first nonzero code wins, except that
	/// -1121 gives way to any later nonzero code. For example, (0, -1119) gives -1119, (-1121,
	/// -1119) gives -1119, and (-1119, -1121) gives -1119.
	/// </summary>
	private int GetImageExceptionFromPrio(int prev, int next)
	{
		if (prev == 0) {
			return next;
		}
		if (prev == -1121 && next != 0) {
			return next;
		}
		return prev;
	}

	/// <summary>
	/// True when m_imageReqList, the current successive batch, holds a request with the same name
	/// and size. The list is cleared whenever a new successive batch starts.
	/// </summary>
	public bool ExistRequestImageByPathSuccessively(string imagePath, int imageSize)
	{
		return m_imageReqList.Find ((RequestImageAction it) => it.imgName == imagePath && it.imgSize == imageSize) != null;
	}

	/// <summary>
	/// The state lives in fields so that loadImageRoutine, the retry and the cancel methods can
	/// reach it. Starting a new batch overwrites the table, the lists and the callbacks of any
	/// earlier batch. The tasks are not started together here; loadImageRoutine runs them one at a
	/// time.
	/// </summary>
	public void requestImagesByPathSuccessively(string[] imagePathArray, RecievedAllTextures recievedAllTextures, Action<int, Texture2D> recieveSingle, int reqRetryCnt = 0)
	{
		if (imagePathArray.Length <= 0) {
			requestImageStatus = 2;
			recievedAllTextures (-20000, null);
			return;
		}

		requestImageStatus = 0;
		int imageCount = imagePathArray.Length;
		m_isImageCacheError = false;
		m_imageRetryCount = reqRetryCnt;
		m_imageTable = new Texture2D[imageCount];
		m_imageReqList.Clear ();
		m_imageTaskList.Clear ();
		m_imageFailTaskList.Clear ();
		m_receiveTextureAction = recievedAllTextures;
		m_receiveSingleAction = recieveSingle;

		for (int count = 0; count < imagePathArray.Length; count++) {
			RequestImageAction requestImageAct = new RequestImageAction ();
			requestImageAct.setImagePath (imagePathArray [count]);
			requestImageAct.index = count;
			requestImageAct.request2Server ();

			Task imageTask = new Task<WWW> (requestImageAct.WaitForNetworkConnection);
			imageTask.Cancellation = new CancellationTokenSource ();
			m_imageReqList.Add (requestImageAct);
			m_imageTaskList.Add (imageTask);

			imageTask.OnComplete ((Task t) => {
				if (requestImageAct != null && requestImageAct.imgTexture == null || t.Error != null) {
					if (t.Error != null) {
						requestImageStatus = ExceptionHandler (t.Error);
						// Only -1121 is remembered, as a flag that makes the routine show an OK
						// dialog at the end. Other errors only change requestImageStatus.
						if (requestImageStatus == -1121) {
							m_isImageCacheError = true;
						}
					}

					// Each image that arrives goes to m_receiveSingleAction at once with its
					// index, before the batch ends. Failed tasks go to m_imageFailTaskList to be
					// run again.
					if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
						m_imageTable [requestImageAct.index] = requestImageAct.imgTexture;
						if (requestImageAct.imgTexture != null && m_receiveSingleAction != null) {
							m_receiveSingleAction (requestImageAct.index, requestImageAct.imgTexture);
						}
					} else {
						m_imageFailTaskList.Add (imageTask);
					}
				} else {
					m_imageTable [requestImageAct.index] = requestImageAct.imgTexture;
					if (requestImageAct.imgTexture != null && m_receiveSingleAction != null) {
						m_receiveSingleAction (requestImageAct.index, requestImageAct.imgTexture);
					}
				}
			});
		}

		if (m_imageTaskList.Count > 0) {
			requestImageStatus = 1;
			bootLoadImageTask ();
		}
	}

	/// <summary>
	/// Clears the global cancel flag before each run, so a retry run also starts uncanceled.
	/// </summary>
	private void bootLoadImageTask()
	{
		m_isImageLoadCancel = false;
		Task loadTask = new Task (loadImageRoutine);
		gameObject.StartCoroutine (loadTask);
	}

	private IEnumerator loadImageRoutine()
	{
		// A new GUID for each run lets cancelCurrentlyImageByPathSuccessively target only this
		// run. The lists are copied so that retryLoadImage clearing them does not disturb this
		// loop.
		string guid = Guid.NewGuid ().ToString ();
		currentImageRoutineGUID = guid;
		Task[] imageTaskList = m_imageTaskList.ToArray ();
		RequestImageAction[] imageReqList = m_imageReqList.ToArray ();

		foreach (Task task in imageTaskList) {
			// Tasks run one after another: each is started and polled every 0.02 seconds until
			// done. Cancellation is checked only between tasks, so the task in flight always
			// finishes first.
			gameObject.StartCoroutine (task);
			while (!task.IsDone) {
				yield return new WaitForSeconds (0.02f);
			}
			if (m_isImageLoadCancel || cancelRequestGUIDs.Contains (guid)) {
				break;
			}
		}

		// On cancel, every action of the run gets cancelConnection, including actions that never
		// started.
		if (m_isImageLoadCancel || cancelRequestGUIDs.Contains (guid)) {
			foreach (RequestImageAction act in imageReqList) {
				act.cancelConnection ();
			}
		}

		// Failed tasks rerun automatically while m_imageRetryCount, seeded from reqRetryCnt, is
		// above 0. For example, reqRetryCnt 1 allows one silent rerun, after which a YES/NO dialog
		// with -1118 offers another retry or the FATAL scene. With the default of 0 the dialog
		// comes straight away.
		if (m_imageFailTaskList.Count > 0 && !m_isImageLoadCancel && !cancelRequestGUIDs.Contains (guid)) {
			if (m_imageRetryCount > 0) {
				m_imageRetryCount--;
				retryLoadImage ();
			} else {
				EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_YESNO, -1118, (int _result) => {
					if (_result == DialogManager.RESULT_NO) {
						EL_Singleton<GameManager>.GetInstance ().ChangeScene (GameManager.SceneState.FATAL);
					} else {
						retryLoadImage ();
					}
				}, 0);
			}
		} else if (m_isImageCacheError) {
			// The -1121 flag holds back the final callback until the OK dialog is closed. A
			// canceled run falls through to this branch or the next, so it still reports with
			// whatever the table holds.
			EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_OK, -1121, (int _result) => {
				requestImageStatus = 2;
				m_receiveTextureAction (requestImageStatus, m_imageTable);
			}, 0);
		} else {
			requestImageStatus = 2;
			m_receiveTextureAction (requestImageStatus, m_imageTable);
		}

		// The GUID is removed at the end so the set does not keep entries for runs that are over.
		if (cancelRequestGUIDs.Contains (guid)) {
			cancelRequestGUIDs.Remove (guid);
		}
	}

	/// <summary>
	/// Reruns the same failed Task objects with their actions. The table keeps the textures from
	/// earlier runs, so the final callback gets the merged result.
	/// </summary>
	private void retryLoadImage()
	{
		m_imageTaskList.Clear ();
		foreach (Task task in m_imageFailTaskList) {
			m_imageTaskList.Add (task);
		}
		m_imageFailTaskList.Clear ();
		bootLoadImageTask ();
	}

	public void cancelImageByPathSuccessively()
	{
		// The flag is read between tasks and cleared by the next bootLoadImageTask, including a
		// retry run.
		m_isImageLoadCancel = true;
	}

	public void cancelCurrentlyImageByPathSuccessively()
	{
		// Adds only the GUID of the current run, so a later run with a new GUID is not affected.
		cancelRequestGUIDs.Add (currentImageRoutineGUID);
	}

	/// <summary>
	/// Same decision rules as checkImageRecieveResult, except that success passes texture2DList to
	/// the callback and -1115 is the default failure code.
	/// </summary>
	public int checkAndResult(ref int index, ref int retrievedCount, int imagePathArrayLength, ref int requestImageStatus, ref Texture2D[] texture2DList, ref RecievedAllTextures recievedAllTextures, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry)
	{
		if (retrievedCount != imagePathArrayLength) {
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}

		if (++index >= imagePathArrayLength) {
			bool isFailed = retrievedCount != imagePathArrayLength || exception != 0;
			if (isFailed) {
				if (reqRetryCnt < 2) {
					reqRetryCnt++;
					onRetry ();
					return 0;
				}
				reqRetryCnt = 0;
				if (exception == -1121) {
					return -1121;
				}
				int errorCode = -1115;
				if (exception == -1119 || exception == NETWORKREQUESTSTATUS_TIMEOUT || exception == -1120) {
					errorCode = exception;
				}
				return errorCode;
			}
			requestImageStatus = 2;
			recievedAllTextures (requestImageStatus, texture2DList);
		}
		return 0;
	}

	/// <summary>
	/// Same rules as checkAndResult, but success reports status 2 to an ImageCacheFinished
	/// callback.
	/// </summary>
	public int checkAndResultCache(ref int index, ref int retrievedCount, int imagePathArrayLength, ref int requestImageStatus, ref ImageCacheFinished onFinished, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry)
	{
		if (retrievedCount != imagePathArrayLength) {
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}

		if (++index >= imagePathArrayLength) {
			bool isFailed = retrievedCount != imagePathArrayLength || exception != 0;
			if (isFailed) {
				if (reqRetryCnt < 2) {
					reqRetryCnt++;
					onRetry ();
					return 0;
				}
				reqRetryCnt = 0;
				if (exception == -1121) {
					return -1121;
				}
				int errorCode = -1115;
				if (exception == -1119 || exception == NETWORKREQUESTSTATUS_TIMEOUT || exception == -1120) {
					errorCode = exception;
				}
				return errorCode;
			}
			requestImageStatus = 2;
			onFinished (requestImageStatus);
		}
		return 0;
	}

	/// <summary>
	/// Single-object variant: one action at index 0, so success means exactly one texture
	/// retrieved, as judged by setImageResult. A null action returns false with the status left at
	/// 0 and no callback.
	/// </summary>
	private bool requestImageData(object imgContainingData, CreateCommonImageRequest createImageRequest, SetCommonImage setImage, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0)
	{
		requestImageStatus = 0;
		RequestImageAction requestImageAct = createImageRequest (imgContainingData);
		if (requestImageAct == null) {
			return false;
		}

		requestImageAct.index = 0;
		int retrievedCount = 0;
		int exception = 0;

		m_strImageRecvFailedNotFound = string.Empty;

		Task<WWW> networkTask = new Task<WWW> (requestImageAct.WaitForNetworkConnection);
		Task imageTask = networkTask.OnComplete (
			delegate(Task<WWW> w) {
				if (requestImageAct != null && requestImageAct.imgTexture == null || w.Error != null) {
					if (w.Error != null) {
						requestImageStatus = ExceptionHandler (w.Error);
						exception = GetImageExceptionFromPrio (exception, requestImageStatus);
						if (requestImageAct.imgName == ".png" || requestImageAct.imgName == string.Empty) {
							if (exception == -1119) {
								exception = -1120;
							}
						}
					}

					if (requestImageAct.retryCount < 2 && requestImageAct.imgTexture != null) {
						if (exception == 0 || exception == -1121) {
							setImage (imgContainingData, requestImageAct.imgTexture);
							if (requestImageAct.imgTexture != null) {
								retrievedCount++;
							}
						}
					}
				} else {
					setImage (imgContainingData, requestImageAct.imgTexture);
					if (requestImageAct.imgTexture != null) {
						retrievedCount++;
					}
				}

				int result = setImageResult (ref retrievedCount, ref requestImageStatus, ref imageRequestDelegate, ref reqRetryCnt, exception,
					() => {
						requestImageData (imgContainingData, createImageRequest, setImage, imageRequestDelegate, reqRetryCnt);
					});

				if (result != 0) {
					if (result == -1121) {
						EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_OK, -1121, (int _result) => {
							requestImageStatus = 2;
							imageRequestDelegate (requestImageStatus);
						}, 0);
					} else {
						if (result == -1119 || result == -1120) {
							EL_Singleton<AsyncManager>.GetInstance ().PostSubData (AsyncManager.PostType.IMAGE_ERROR, result.ToString () + "-4, Message:" + m_strImageRecvFailedNotFound);
						}
						EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.TYPE_YESNO, result, (int _result) => {
							if (_result == DialogManager.RESULT_NO) {
								EL_Singleton<GameManager>.GetInstance ().ChangeScene (GameManager.SceneState.FATAL);
							} else {
								requestImageData (imgContainingData, createImageRequest, setImage, imageRequestDelegate, reqRetryCnt);
							}
						}, -4);
					}
				}
			});

		requestImageStatus = 1;
		gameObject.StartCoroutine (imageTask);
		return true;
	}

	/// <summary>
	/// No completion counter is needed because there is only one task, so every call decides the
	/// outcome. The default failure code is -1116, and retries follow the same limit of 2 automatic
	/// reruns.
	/// </summary>
	private int setImageResult(ref int retrievedCount, ref int requestImageStatus, ref ImageRequestDelegate imageRequestDelegate, ref int reqRetryCnt, int exception, OnRetryRequestImageDelegate onRetry)
	{
		if (retrievedCount != 1) {
			requestImageStatus = NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR;
		}

		bool isFailed = retrievedCount != 1 || exception != 0;
		if (isFailed) {
			if (reqRetryCnt < 2) {
				reqRetryCnt++;
				onRetry ();
				return 0;
			}
			reqRetryCnt = 0;
			int errorCode = -1116;
			if (exception == -1121) {
				return exception;
			}
			if (exception == -1119 || exception == NETWORKREQUESTSTATUS_TIMEOUT || exception == -1120) {
				errorCode = exception;
			}
			return errorCode;
		}
		requestImageStatus = 2;
		imageRequestDelegate (requestImageStatus);
		return 0;
	}

	public bool RequestDungeonImageData(Texture2D[] texList, string[] texNameList, string dir, Action<int> OnComplete, int reqRetryCnt = 0)
	{
		// One DungeonTextureCount instance is shared by every request built for this call. False
		// is returned without starting anything when no task was created.
		DungeonTextureCount textureCount = new DungeonTextureCount ();
		ArrayList taskList = CreateDungeonImageRequestList (texList, texNameList, dir, OnComplete, textureCount, reqRetryCnt);
		if (taskList.Count > 0) {
			gameObject.StartCoroutine (IteratorTasks.Task.WhenAll ((Task[])taskList.ToArray (typeof(Task))));
			return true;
		}
		return false;
	}

	public bool requestDungeonImageData(QuestData currentQuestData, CreateDungeonImageRequest createImageRequest, ImageRequestDelegate imageRequestDelegate, int reqRetryCnt = 0)
	{
		// Both the battle list and the dungeon list get the combined total and the same
		// textureCount instance, and their tasks run together under one WhenAll.
		int totalTexNum = currentQuestData.bTexNum + currentQuestData.dTexNum;
		DungeonTextureCount textureCount = new DungeonTextureCount ();
		ArrayList battleTaskList = createDungeonImageRequestList (currentQuestData, currentQuestData.b_texture, "battle", totalTexNum, createImageRequest, imageRequestDelegate, textureCount, reqRetryCnt);
		ArrayList dungeonTaskList = createDungeonImageRequestList (currentQuestData, currentQuestData.d_texture, "dungeon", totalTexNum, createImageRequest, imageRequestDelegate, textureCount, reqRetryCnt);
		ArrayList taskList = new ArrayList ();
		taskList.AddRange (battleTaskList);
		taskList.AddRange (dungeonTaskList);
		if (taskList.Count > 0) {
			gameObject.StartCoroutine (IteratorTasks.Task.WhenAll ((Task[])taskList.ToArray (typeof(Task))));
			return true;
		}
		return false;
	}
}
