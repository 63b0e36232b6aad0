/*
 * Loads a fixed batch of BGM bundles through the ResourceManager singleton when the object starts,
 * then plays the clip from the TEST_BUNDLE_NAME bundle. OnComplete keeps that bundle's holder in
 * m_holder, and OnCompletePlayJingle disposes it.
 */
using UnityEngine;

public class UnitTestAssetBundle : MonoBehaviour {
	public static readonly string TEST_BUNDLE_NAME = "bgm_BGM000";
	public static readonly string TEST_BGM_NAME = "bgm_BGM000";
	public const int DEFAULT_VERSION = 1;

	ResourceHolder m_holder;

	private void Start()
	{
		ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
		// Without a ResourceManager instance nothing is requested, so OnComplete never runs.
		if (resourceManager == null)
			return;

		System.Collections.Generic.List<LoadCommand> loadList = new System.Collections.Generic.List<LoadCommand>();
		LoadCommand loadCommand = new LoadCommand(TEST_BUNDLE_NAME, DEFAULT_VERSION, string.Empty);
		loadList.Add(new LoadCommand("bgm_BGM001", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM002", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM003", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM004", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM005", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM006", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM007", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM009", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM010", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM011", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM012", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM013", DEFAULT_VERSION, string.Empty));
		loadList.Add(new LoadCommand("bgm_BGM014", DEFAULT_VERSION, string.Empty));
		// The test bundle's command is built first but added last, so it is the final entry in the
		// list.
		loadList.Add(loadCommand);

		// OnComplete gets the results as a dictionary keyed by bundle name; only the
		// TEST_BUNDLE_NAME entry is read from it.
		resourceManager.Load(loadList, OnComplete, null, null);
	}

	private void OnComplete(System.Collections.Generic.Dictionary<string, ResourceHolder> resourceList)
	{
		if (!resourceList.ContainsKey(TEST_BUNDLE_NAME))
			return;

		ResourceHolder holder = resourceList[TEST_BUNDLE_NAME];
		// The holder is stored before the type check, so it is kept even when its resource is not
		// an AudioClip.
		m_holder = holder;

		AudioClip audioClip = holder.Resource as AudioClip;
		if (audioClip == null) {
			holder.Dispose();
			return;
		}

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Sound/BGM"));
		AudioSource audioSource = obj.GetComponent<AudioSource>();

		// Parenting the instance to this object means destroying this object also destroys the
		// player.
		audioSource.transform.parent = transform;
		audioSource.clip = audioClip;
		audioSource.Play();
	}

	private void OnCompletePlayJingle()
	{
		// The null check and reset let repeated calls do nothing after the first dispose.
		if (m_holder != null) {
			m_holder.Dispose();
			m_holder = null;
		}
	}

};
