/// <summary>
/// Base for received data that fills itself from a JSON object.
/// </summary>
public abstract class ReceiveDataBase
{

    //-------------------------------
    // Function
    //-------------------------------
    public abstract void Deserialize(JSONObject jsonObj);

}
