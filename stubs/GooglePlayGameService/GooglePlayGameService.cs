// Stands in for the Google Play Games service (sign-in and achievements), written from the calls that src/
// makes. A plain stand-in for a device without Google Play: sign-in does not happen and achievements are not
// sent; each call is logged.
using UnityEngine;

public class GooglePlayGameService
{
	static GooglePlayGameService instance;

	public static GooglePlayGameService GetInstance()
	{
		if(instance == null) instance = new GooglePlayGameService();
		return instance;
	}

	public void StartAutoLogin()
	{
		Debug.Log("GooglePlayGameService: StartAutoLogin (no Google Play on this device: not signed in)");
	}

	public void UnlockAchievement(string achievementId, float progress)
	{
		Debug.Log("GooglePlayGameService: UnlockAchievement " + achievementId + " (not signed in: not sent)");
	}
}
