/*
 * Plays every event talk script found in the CSV Event folder one after another, with text and
 * event commands skipped, then invokes a completion callback. Open starts the PlayAll coroutine,
 * which for each non-.meta file spawns a Talk prefab under this object, stores the file name and a
 * counter that OnGUI draws, and waits frame by frame until TalkStoryManager reports that talk
 * finished.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

public class TalkEventCheck : MonoBehaviour
{
	string m_FileName;
	string m_Page;

	#region monobehaviour methods
	void OnGUI()
	{
		GUI.Label(new Rect(0,10,100,100), m_FileName ?? string.Empty);
		GUI.Label(new Rect(0,20,100,100), m_Page ?? string.Empty);
	}

	#endregion

	public void Open(Action onCompleteHandle)
	{
		StartCoroutine(PlayAll(onCompleteHandle));
	}

	IEnumerator PlayAll(Action onCompleteHandle)
	{
		// The folder is resolved from the process working directory, not from Resources, so it
		// only exists where that directory is the project root.
		string dir = Directory.GetCurrentDirectory() + "/Assets/Resources/CSV/Event/";
		string[] paths = Directory.GetFiles(dir);
		for(int i=0; i<paths.Length; i++)
		{
			string path = paths[i];
			string ext = Path.GetExtension(path);

			if(ext == ".meta") continue;

			// The counter uses the raw index over all files, including skipped .meta files, so the
			// second file of ten shows "1/10".
			m_Page = i + "/" + paths.Length;
			m_FileName = Path.GetFileNameWithoutExtension(path);

			GameObject talk = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
			talk.transform.parent = transform;
			talk.transform.localPosition = new Vector3(0,0,-410);
			talk.GetComponent<TalkStoryManager>().DebugAutoTextSkip = true;
			talk.GetComponent<TalkStoryManager>().DebugEventCommandSkip = true;

			bool isDone = false;
			EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Main);
			EL_Singleton<TalkStoryManager>.GetInstance().Open(m_FileName, gameObject, ()=>{isDone=true;}, true);
			// If the completion callback never fires, the coroutine stays here and later files are
			// never played.
			while(isDone == false) 
			{
				yield return new WaitForEndOfFrame();
			}
		}

		if(onCompleteHandle != null)
		{
			onCompleteHandle();
			onCompleteHandle = null;
		}
	}
}
