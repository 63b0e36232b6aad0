/*
 * Carries the present-box migration state and support-mail texts parsed by CheckRegisterAction.
 * IsMigratingStatus casts moveStatus to PresentBoxMigrateStatus.
 */
using EL;

public class NewPresentStatusData
{

	public int retryMoveCheck = CheckRegisterAction.DEFAULT_RETRY_PRESENT_MOVE_INTERVAL;
	public int moveStatus = 0;
	public string moveText = string.Empty;

	//	check A_6-2_CheckRegister.xls
	public string mailAddr = string.Empty;
	public string mailSubject = string.Empty;
	public string mailBody = string.Empty;
	public string mailLinkTitle = string.Empty;
	
	public bool IsMigratingStatus()
	{
		UserStatusData.PresentBoxMigrateStatus moveCode = (UserStatusData.PresentBoxMigrateStatus)moveStatus;

		// True only for Start or Moving; any other value, including an undefined one, gives false.
		return (moveCode == UserStatusData.PresentBoxMigrateStatus.Moving) || (moveCode == UserStatusData.PresentBoxMigrateStatus.Start);
		
	}
}
