/*
 * Carries one damage event and converts it to and from a JSON object with one-letter keys.
 * Serialize writes the type, attribute, damage, stun, part, target, critical flag and damage-up
 * values. Deserialize reads the same keys back and falls back to defaults for any that are
 * missing. hitPosition, isSpecificHitPos and card_id are not written, so Deserialize leaves their
 * current values in place.
 */
using UnityEngine;

public class RaidDamageInfo
{
    public enum Type
    {
        None            = 0,
        Normal          = 1,
        Poison          = 2,
        AttrNoneAttack  = 3,
        PercentageAttack= 4,
        Meteor          = 5,
        SpecialSkill    = 6,
        Reflection      = 7,
    }

    private const string TYPEKEY = "t";
    private const string ATTRKEY = "a";
    private const string DAMAGEKEY = "d";
    private const string STUNKEY = "s";
    private const string PARTSKEY = "p";
    private const string TARGETKEY = "e";
    private const string ISCRITICALKEY = "c";
    private const string DAMAGEUPRATEKEY = "r";
    private const string DAMAGEUPVALUEKEY = "v";

    /// <summary>
    /// Holds a Type value as an int; for example, a critical Normal hit of 1200 serializes as t=1,
    /// d=1200, c=1.
    /// </summary>
    public int type = 0;
    public int attr = -1;
    public int damage = 0;
    public int stun = 0;
    public Vector3 hitPosition = Vector3.zero;
    public bool isSpecificHitPos;
    public long card_id;
    public int partsID = 0;
    public int enemyID = 0;
    public int isCritical = 0;
    public int damageUpRate = 0;
    public int damageUpValue = 0;

    public JSONObject Serialize()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

        json.AddField(TYPEKEY, this.type);
        json.AddField(ATTRKEY, this.attr);
        json.AddField(DAMAGEKEY, this.damage);
        json.AddField(STUNKEY, this.stun);
        json.AddField(PARTSKEY, this.partsID);
        json.AddField(TARGETKEY, this.enemyID);
        json.AddField(ISCRITICALKEY, this.isCritical);
        json.AddField(DAMAGEUPRATEKEY, this.damageUpRate);
        json.AddField(DAMAGEUPVALUEKEY, this.damageUpValue);

        return json;
    }

    public void Deserialize(JSONObject json)
    {
        // Missing keys give Type.None for the type, -1 for the attribute and 0 for the rest,
        // matching the field initializers.
        this.type = json.GetInt(TYPEKEY, (int)Type.None);
        this.attr = json.GetInt(ATTRKEY, -1);
        this.damage = json.GetInt(DAMAGEKEY, 0);
        this.stun = json.GetInt(STUNKEY, 0);
        this.partsID = json.GetInt(PARTSKEY, 0);
        this.enemyID = json.GetInt(TARGETKEY, 0);
        this.isCritical = json.GetInt(ISCRITICALKEY, 0);
        this.damageUpRate = json.GetInt(DAMAGEUPRATEKEY, 0);
        this.damageUpValue = json.GetInt(DAMAGEUPVALUEKEY, 0);
    }
}
