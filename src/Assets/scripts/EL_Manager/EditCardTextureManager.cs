/*
 * Caches card textures by card ID, with a separate dictionary for each Size value, and destroys
 * the textures it drops. Register swaps in a texture and destroys any different one it replaces.
 * Load and Have read the cache, and Release and Clear destroy entries. GetDict routes every public
 * call to the dictionary for its size. A shared set of locked card IDs, filled by
 * SetReleaseLockCardIDs, makes Release skip those IDs; Clear also skips them unless told to ignore
 * the lock.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EditCardTextureManager : EL_Singleton<EditCardTextureManager>
{
	public enum Size
	{
		SMALL,
		
		MIDDLE,
		MIDDLE_FRAME,
		MIDDLE_TRANS_FRAME,
		
	}
	
	private Dictionary<int, Texture2D> smalls = new Dictionary<int, Texture2D>();

	private Dictionary<int, Texture2D> middles = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> middleFrames = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> middleTransFrames = new Dictionary<int, Texture2D>();
	
	private HashSet<int> m_releaseLockCardID = new HashSet<int>();

	protected override void Initialize()
	{

	}
	
	/// <summary>
	/// Returns null for a Size value outside the four cases, and every caller then treats the call
	/// as a no-op or an empty result.
	/// </summary>
	private Dictionary<int, Texture2D> GetDict(Size size)
	{
		switch (size)
		{
		case Size.SMALL:
			return smalls;
			
		case Size.MIDDLE:
			return middles;
		case Size.MIDDLE_FRAME:
			return middleFrames;
		case Size.MIDDLE_TRANS_FRAME:
			return middleTransFrames;
			
		default:
			return null;
		}
	}
	
	public void Register(int cardID, Texture2D tex, Size size)
	{
		Dictionary<int, Texture2D> dict = this.GetDict(size);
		if (dict == null)
		{
			return;
		}
		// Registering the same texture object again leaves it in place; a different texture
		// destroys the old one before taking its slot, so a card ID never holds two textures in
		// one size.
		if (dict.ContainsKey(cardID))
		{
			Texture2D current = dict[cardID] as Texture2D;
			if (current != tex)
			{
				Utils.DestroyTexture(ref current);
				dict[cardID] = tex;
			}
		}
		else
		{
			dict.Add(cardID, tex);
		}
	}
	public bool Have(int cardID, Size size)
	{
		Dictionary<int, Texture2D> dict = this.GetDict(size);
		// A key whose stored value is null counts as absent.
		return dict != null && dict.ContainsKey(cardID) && dict[cardID] != null;
	}
	public int Count(Size size)
	{
		Dictionary<int, Texture2D> dict = this.GetDict(size);
		if (dict == null)
		{
			// -1 marks a size with no dictionary, which keeps it apart from an empty cache (0).
			return -1;
		}
		return dict.Count;
	}
	public Texture2D Load(int cardID, Size size)
	{
		Dictionary<int, Texture2D> dict = this.GetDict(size);
		if (dict == null)
		{
			return null;
		}
		if (!dict.ContainsKey(cardID))
		{
			return null;
		}
		return dict[cardID];
	}
	public void Release(int cardID, Size size)
	{
		if (IsReleaseLock(cardID))
		{
			return;
		}
		Dictionary<int, Texture2D> dict = this.GetDict(size);
		if (dict == null)
		{
			return;
		}
		if (!dict.ContainsKey(cardID))
		{
			return;
		}
		Texture2D[] textures = new Texture2D[]
		{
			dict[cardID]
		};
		Utils.DestroyTexture(ref textures);
		dict[cardID] = null;
		dict.Remove(cardID);
	}
	public void Clear(Size size, bool ignoreReleaseLock = false)
	{
		Dictionary<int, Texture2D> dict = GetDict(size);
		if (dict == null) {
			return;
		}
		// The keys are snapshotted first, because removing from a Dictionary while enumerating its
		// Keys throws.
		int[] keyIdList = dict.Keys.ToArray() ;
		List<Texture2D> destroyList = new List<Texture2D>();
		
		for (int i = 0; i < keyIdList.Length; i++) {
			var cardId = keyIdList[i];
			if (dict.ContainsKey(cardId) == false) {
				continue;
			}
			if (!ignoreReleaseLock && IsReleaseLock(cardId)) {
				continue;
			}
			destroyList.Add(dict[cardId]);
			dict.Remove(cardId);
		}
        // Textures are destroyed in one batch after the loop, once the dictionary no longer refers
        // to them.
        Texture2D[] args = destroyList.ToArray();
        Utils.DestroyTexture(ref args);
	}
	
	public void SetReleaseLockCardIDs(int[] lockCardIDs)
	{
		// The whole lock set is replaced rather than added to.
		m_releaseLockCardID = new HashSet<int>(lockCardIDs.Distinct());
	}
	
	public void ResetReleaseLockCardID(int cardId)
	{
		if (m_releaseLockCardID != null && m_releaseLockCardID.Contains(cardId))
			m_releaseLockCardID.Remove(cardId);
	}
	
	private bool IsReleaseLock(int cardID)
	{
		return m_releaseLockCardID.Contains(cardID) ;
	}
	
	public void PrintTextureAll()
	{
		PrintTexture(Size.SMALL);
		PrintTexture(Size.MIDDLE);
		PrintTexture(Size.MIDDLE_FRAME);
		PrintTexture(Size.MIDDLE_TRANS_FRAME);
	}
	
	private void PrintTexture(Size size)
	{
		Dictionary<int, Texture2D> dict = this.GetDict(size);
		string text = string.Empty;
		if (dict != null)
		{
			foreach (KeyValuePair<int, Texture2D> current in dict)
			{
				text += string.Format("{0} {1}\n", current.Key, current.Value);
			}
		}
	}

}
