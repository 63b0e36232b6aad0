/*
 * Parses one fan-level step for the idol event: the fan count, bonus, title text and title image
 * name, which completePath turns into an event/idol path. Release destroys titleImgTexture and
 * clears the field.
 */
using UnityEngine;

public class IdolCats2LvupData : AbstractData
{
	#region Member Variables
	private static readonly string KEY_FAN						= "fan";
	private static readonly string KEY_TITLE						= "title";
	private static readonly string KEY_BONUS						= "bonus";
	private static readonly string KEY_TITLE_IMG					= "titleImg";

	private static readonly string FORMAT_TITLE_IMG_PATH			= "event/idol/{0}.png";

	public int fan;
	public float bonus;
	public string title;
	public string titleImgPath;
	public Texture2D titleImgTexture;
	#endregion

	#region Public Methods
	public override void json2Data(JSONObject jsonObject)
	{
		this.title   = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_TITLE,     string.Empty), false);
		this.titleImgPath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_TITLE_IMG, string.Empty), false);
		this.fan = jsonObject.GetInt(KEY_FAN, 0);
		// A missing bonus gives 0.0 here, unlike the 1.0 fallback in IdolCats2Data.
		this.bonus  = jsonObject.GetFloat(KEY_BONUS, 0.0f);

		completePath();
	}

	private void completePath()
	{
		if(!string.IsNullOrEmpty(this.titleImgPath)) {
			this.titleImgPath = string.Format(FORMAT_TITLE_IMG_PATH, this.titleImgPath);
		}
	}

	public void Release()
	{
		Utils.DestroyTexture(this.titleImgTexture);
		this.titleImgTexture = null;
	}

	public override bool validateData()
	{
		return true;
	}
	#endregion
}
