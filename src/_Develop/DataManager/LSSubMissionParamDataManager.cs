/*
 * Packs a SubMissionParameterData's skill count dictionaries and total damage into a string via
 * LSSubMissionParamData and ObjectPacker. Parse rebuilds a SubMissionParameterData from such a
 * string through its setters. A null source gives an empty string, but Parse turns a null or empty
 * string into a fresh SubMissionParameterData, so callers never receive null from it.
 */
using System.Collections.Generic;
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

/// <summary>
/// LocalSaveスキルサブミッション用のデータ保持クラス.
/// </summary>
public class LSSubMissionParamData
{
    public Dictionary<int, int> skillCountDict;
    public Dictionary<int, int> skillIdCountDict;
    public int totalDamage;
}

/// <summary>
/// LS用 SubMissionParameterData変換クラス
/// </summary>
public class LSSubMissionParamDataManager
{
    /// <summary>
    /// SubMissionParameterDataのシリアライズデータをObject型で返す
    /// </summary>
    public static string MakeSaveString(SubMissionParameterData tmp)
    {
        if (tmp == null)
        {
            return string.Empty;
        }

        LSSubMissionParamData data = new LSSubMissionParamData();        
        // The dictionaries are stored as the getters return them, and Parse passes the unpacked
        // ones straight to the setters.
        data.skillCountDict = tmp.GetSkillCountDict();
        data.skillIdCountDict = tmp.GeSkillIdCountDict();
        data.totalDamage = tmp.GetTotalDamage();

        #region temp save

        var packer = new ObjectPacker();
        return packer.PackAndStringizing(data);
        #endregion
    }

    /// <summary>
    /// string型データをSubMissionParameterData型データで返す
    /// </summary>
    public static SubMissionParameterData Parse(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return new SubMissionParameterData();
        }

        #region temp save

        var packer = new ObjectPacker();
        var buffer = packer.GetBytes(str);
        // data must be non-null here, since its fields are read without a check.
        var data = packer.Unpack<LSSubMissionParamData>(buffer);

        #endregion
        SubMissionParameterData tmp = new SubMissionParameterData();
        tmp.SetSkillCountDict(data.skillCountDict);
        tmp.SetSkillIdCountDict(data.skillIdCountDict);
        tmp.SetTotalDamage(data.totalDamage);
        return tmp;
    }

}
