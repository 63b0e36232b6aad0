/*
 * Passes a registration id to NetworkNative; deleteGCMRegistrationId only fills an empty hash from
 * PlayerPrefs, and only when Property.release is set.
 */
using UnityEngine;

public class GcmObject : MonoBehaviour
{
    public void setGCMRegistrationId(string registrationId)
    {
		NetworkNative.setGCMRegistrationId(registrationId);
    }

	public void deleteGCMRegistrationId(string nHash)
    {
		if (!Property.release)
		{
			return;
		}
		if (nHash == string.Empty)
		{
			nHash = PlayerPrefs.GetString(AbstractNetworkAction.NETWORKHASH, AbstractNetworkAction.DEFAULTNHASH);
		}
    }
}
