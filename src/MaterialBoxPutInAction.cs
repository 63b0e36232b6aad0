/// <summary>
/// Deposits cards into the material box. On success it calls
/// NetworkRequestManager.recieveMaterialBoxPutIn; on failure it calls the caller-supplied
/// materialBoxPutInErrorDelegate. doAction first runs errorHandling, which recognises the three
/// RESULT2_ERROR_MATERIALBOX_* secondary codes (-1, -2, -3), passes the code to the delegate and
/// returns true. Any other secondary value falls through to the primary check, where a negative
/// RESULTDATA also goes to the delegate. Every failure sets the static
/// NetworkRequestManager.requestCardWarehouseStatus to 2. The delegate is cleared after one call,
/// so it must be assigned again before each request.
/// </summary>
public class MaterialBoxPutInAction : AbstractNetworkAction
{
    public const int RESULT2_ERROR_MATERIALBOX_NOT_EXIST_USERCARDID = -1;
    public const int RESULT2_ERROR_MATERIALBOX_DECK_CONTAINED = -2;
    public const int RESULT2_ERROR_MATERIALBOX_OWNER_DIFFERENT = -3;

    public NetworkRequestManager.MaterialBoxPutInErrorDelegate materialBoxPutInErrorDelegate;

    public void request2Server()
    {
        //urlを決める
        url = AbstractNetworkAction.HOST + "/material-box/deposit";

        openConnection();

    }

    protected override void doAction(JSONObject jsonObject)
    {
        bool isNotOK = errorHandling(jsonObject);

        if (!isNotOK)
        {
            int result = (int)jsonObject.GetField(RESULTDATA).n;
            if (result < 0)
            {
                NetworkRequestManager.requestCardWarehouseStatus = 2;
                if (materialBoxPutInErrorDelegate != null)
                {
                    materialBoxPutInErrorDelegate(result);
                    materialBoxPutInErrorDelegate = null;
                }				
                
            }
            else
            {
                NetworkRequestManager.GetInstance().recieveMaterialBoxPutIn();
            }
        }
        else
        {
            NetworkRequestManager.requestCardWarehouseStatus = 2;
        }
    }

    protected bool errorHandling(JSONObject jsonObject)
    {
        if (jsonObject.HasField(SECONDARY_RESULTDATA))
        {
            int secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;

            switch (secondaryResult)
            {
                case RESULT2_ERROR_MATERIALBOX_NOT_EXIST_USERCARDID:
                    
                    if (materialBoxPutInErrorDelegate != null)
                    {
                        materialBoxPutInErrorDelegate(RESULT2_ERROR_MATERIALBOX_NOT_EXIST_USERCARDID);
                        materialBoxPutInErrorDelegate = null;
                    }
					
					return true;

                case RESULT2_ERROR_MATERIALBOX_DECK_CONTAINED:

                    if (materialBoxPutInErrorDelegate != null)
                    {
                        materialBoxPutInErrorDelegate(RESULT2_ERROR_MATERIALBOX_DECK_CONTAINED);
                        materialBoxPutInErrorDelegate = null;
                    }
					
					return true;

                case RESULT2_ERROR_MATERIALBOX_OWNER_DIFFERENT:

                    if (materialBoxPutInErrorDelegate != null)
                    {
                        materialBoxPutInErrorDelegate(RESULT2_ERROR_MATERIALBOX_OWNER_DIFFERENT);
                        materialBoxPutInErrorDelegate = null;
                    }
					
					return true;
            }
        }

        return false;
    }
}
