/// <summary>
/// Asks the server to check evolve-decompose for cards and reports the decomposed result. A
/// negative result passes null. Otherwise the "decomposedResult" field is read as a
/// DecompoMaterialCardData, and if that read gives null a new empty instance is used, so a success
/// is never reported with null.
/// </summary>
public class MaterialBoxCheckEvolveDecompoAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/card/check-evolve-decompo";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        NetworkRequestManager nrm = NetworkRequestManager.GetInstance();
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            nrm.recieveCheckEvolveDecompo(result, null);
            return;
        }

        DecompoMaterialCardData decompoMaterialCardData = jsonObject.GetData<DecompoMaterialCardData>("decomposedResult")
            ?? new DecompoMaterialCardData();        

        nrm.recieveCheckEvolveDecompo(result, decompoMaterialCardData);
    }
}
