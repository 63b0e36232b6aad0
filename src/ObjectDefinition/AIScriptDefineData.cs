/*
 * A Unity ScriptableObject that keeps five enum type names and a snapshot of their members as name
 * and integer pairs, so values can later be looked up by string. SaveEnumName records each type's
 * name and then calls AddEnum for it, which merges that enum's members into enumList. AddEnum
 * reuses entries it finds by name and overwrites their values, so saving again updates entries
 * instead of duplicating them. Entries stay until Clear empties the list. The TryGetValue
 * overloads read this snapshot, searching either every stored enum or one named enum.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class AIScriptDefineData : ScriptableObject
{
    [SerializeField]
    string targetEnumName = null;

    [SerializeField]
    string conditionsEnumName = null;

    [SerializeField]
    string enemyAnimationEnumName = null;

    [SerializeField]
    string cameraAnimationEnumName = null;

    [SerializeField]
    string enemyBuffEnumName = null;

    [Serializable]
    class EnumData
    {
        public string enumName = string.Empty;
        public List<ValueData> values = new List<ValueData>();
    }

    [Serializable]
    class ValueData
    {
        public int value;
        public string name = string.Empty;
    }
    [SerializeField]
    List<EnumData> enumList = new List<EnumData>();

    public static string OutputDirectory = "RaidAI";
    public static string AssetName = "_AutoCreate_RaidAI_Define";

    public string TargetEnumName
    {
        get
        {
            return targetEnumName;
        }
    }

    public string ConditionsEnumName
    {
        get
        {
            return conditionsEnumName;
        }
    }

    public string EnemyAnimationEnumName
    {
        get
        {
            return enemyAnimationEnumName;
        }
    }

    public string CameraAnimationEnumName
    {
        get
        {
            return cameraAnimationEnumName;
        }
    }

    public string EnemyBuffEnumName
    {
        get
        {
            return enemyBuffEnumName;
        }
    }

    /// <summary>
    /// A null argument throws at its ToString call, and any name fields assigned before it stay
    /// overwritten.
    /// </summary>
    public void SaveEnumName(Type targetEnum, Type conditionEnum, Type enemyAnimEnum, Type cameraAnimEnum, Type enemyBuffEnum)
    {
        this.targetEnumName = targetEnum.ToString();
        this.conditionsEnumName = conditionEnum.ToString();
        this.enemyAnimationEnumName = enemyAnimEnum.ToString();
        this.cameraAnimationEnumName = cameraAnimEnum.ToString();
        this.enemyBuffEnumName = enemyBuffEnum.ToString();

        this.AddEnum(targetEnum);
        this.AddEnum(conditionEnum);
        this.AddEnum(enemyAnimEnum);
        this.AddEnum(cameraAnimEnum);
        this.AddEnum(enemyBuffEnum);
    }

    private void AddEnum(Type type)
    {
        // Type.ToString gives the namespace-qualified name, so callers of the enumName overload of
        // TryGetValue must pass that same form.
        string enumName = type.ToString();
        string[] valueNames = Enum.GetNames(type);

        EnumData enumData = this.SearchEnumData(enumName);
        if (enumData == null)
        {
            enumData = new EnumData();
            enumData.enumName = enumName;
            enumList.Add(enumData);
        }

        for (int i = 0; i < valueNames.Length; ++i)
        {
            string valueName = valueNames[i];
            ValueData valueData = this.SearchValueData(enumData, valueName);

            if (valueData == null)
            {
                valueData = new ValueData();
                valueData.name = valueName;
                enumData.values.Add(valueData);
            }

            // The value is refreshed for existing entries too, so renumbered members pick up their
            // new numbers. Casting the boxed enum to int throws unless the enum's underlying type
            // is int.
            valueData.value = (int)Enum.Parse(type, valueName);
        }
    }

    public void Clear()
    {
        this.enumList.Clear();
    }

    #region value取得
    /// <summary>
    /// Enums are searched in list order and the first match wins; if two stored enums both have a
    /// member "None", the one added first supplies the value. On a miss, value is 0 and the result
    /// is false.
    /// </summary>
    public bool TryGetValue(string valueName, out int value, string prefix = "")
    {
        value = 0;
        for (int i = 0; i < this.enumList.Count; ++i)
        {
            EnumData enumData = this.enumList[i];
            ValueData valueData = this.SearchValueData(enumData, valueName, prefix);
            if (valueData != null)
            {
                value = valueData.value;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// enumName must equal the stored type name exactly.
    /// </summary>
    public bool TryGetValue(string enumName, string valueName, out int value, string prefix = "")
    {
        value = 0;
        EnumData enumData = this.SearchEnumData(enumName);
        if (enumData == null)
            return false;

        ValueData valueData = this.SearchValueData(enumData, valueName, prefix);
        if (valueData == null)
            return false;

        value = valueData.value;
        return true;
    }


    private EnumData SearchEnumData(string enumName)
    {
        for (int i = 0; i < enumList.Count; ++i)
        {
            // AddEnum never adds a second entry with the same name, so at most one entry can
            // match.
            if (enumList[i].enumName == enumName)
            {
                return enumList[i];
            }
        }
        return null;
    }

    private ValueData SearchValueData(EnumData enumData, string valueName, string prefix = "")
    {
        for (int i = 0; i < enumData.values.Count; ++i)
        {
            // The prefix is added to the stored name, not removed from the request: with prefix
            // "Enemy_", a stored "Attack" matches a valueName of "Enemy_Attack".
            string searchValueName = prefix + enumData.values[i].name;
            if (searchValueName == valueName)
            {
                return enumData.values[i];
            }
        }
        return null;
    }
    #endregion
}
