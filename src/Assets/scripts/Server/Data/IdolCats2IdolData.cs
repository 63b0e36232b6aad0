/*
 * Holds one idol's profile, fan counts, quiz ids and image paths parsed from server JSON, plus
 * textures for those images that are assigned elsewhere. json2Data reads every field with
 * fallbacks, decodes the text, and then calls convertPath to turn image names into event/idol
 * paths. Release destroys all four kinds of texture. ReleaseLargeTexture frees only the large one,
 * so it can be dropped on its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class IdolCats2IdolData : AbstractData
{
	#region Member Variables
	private static readonly string KEY_FAN				= "fan";
	private static readonly string KEY_FAN_PREV			= "prevFan";
	private static readonly string KEY_QUIZ             = "quiz";
	private static readonly string KEY_IMG              = "img";
	private static readonly string KEY_IMG_LARGE        = "imgLarge";
	private static readonly string KEY_NAME              = "name";
	private static readonly string KEY_FROM              = "from";
	private static readonly string KEY_HEIGHT            = "height";
	private static readonly string KEY_HOBBY             = "hobby";
	private static readonly string KEY_SKILL             = "skill";
	private static readonly string KEY_FOOD              = "food";
	private static readonly string KEY_DESCRIPTION       = "desc";
	private static readonly string KEY_APP               = "app";
	private static readonly string KEY_GENRE_IMGS        = "quizImg";
	private static readonly string KEY_PROFILE_VOICE     = "profileVoice";
	private static readonly string KEY_INDEX             = "index";
	private static readonly string KEY_FAN_IMG           = "fanImg";
	private static readonly string KEY_COMBO     = "combo";

	private static readonly string FORMAT_IMG_PATH			= "event/idol/{0}.png";

	public int index;
	public int fan;
	public int prevFan;
	public int combo;
	public int[] quizList;
	public string[] quizImgPathList;
	public string imgPath;
	public string imgLargePath;
	public string name;
	public string from;
	public string height;
	public string hobby;
	public string skill;
	public string food;
	public string app;
	public string description;
	public string profileVoice;
	public string fanImgPath;
	public Texture2D imgTexture;
	public Texture2D imgLargeTexture;
	public List<Texture2D> imgGenreTextures;
	public Texture2D imgFanTexture;
	#endregion

	#region Public Methods
	public override void json2Data(JSONObject jsonObject)
	{
		// A null object leaves every field as it was and skips convertPath.
		if(jsonObject == null)
		{
			return;
		}

		this.index  = jsonObject.GetInt(KEY_INDEX, 0);
		this.quizList = jsonObject.GetIntArray(KEY_QUIZ);
		this.imgPath  = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_IMG, string.Empty), false);
		this.imgLargePath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_IMG_LARGE, string.Empty), false);
		this.fan = jsonObject.GetInt(KEY_FAN, 0);
		// prevFan falls back to -1 rather than 0, so a missing previous count can be told apart
		// from a count of zero.
		this.prevFan = jsonObject.GetInt(KEY_FAN_PREV, -1);
		this.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_NAME, string.Empty), false);
		this.combo = jsonObject.GetInt(KEY_COMBO, 0);
		this.from = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_FROM, string.Empty), false);
		this.height = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_HEIGHT, string.Empty), false);
		this.hobby = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_HOBBY, string.Empty), false);
		this.skill = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_SKILL, string.Empty), false);
		this.food = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_FOOD, string.Empty), false);
		this.app = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_APP, string.Empty), false);
		this.description = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_DESCRIPTION, string.Empty), false);
		// Only the description gets its return codes converted, and only after Unicode decoding.
		this.description = Utils.ReplaceReturnCodeToLocal(this.description);
		this.profileVoice = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_PROFILE_VOICE, string.Empty), false);
		// Quiz genre image names come as an array; convertPath prefixes each non-empty entry.
		this.quizImgPathList = jsonObject.GetStringArray(KEY_GENRE_IMGS, false, false);
		this.fanImgPath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_FAN_IMG, string.Empty), false);

		// パスの補完
		convertPath();
	}

	/// <summary>
	/// Every non-empty name gets the same pattern, so "idol01" becomes "event/idol/idol01.png", and
	/// empty names stay empty. The method is public, but json2Data already calls it, so a second
	/// call would prefix the paths again.
	/// </summary>
	public void convertPath()
	{
		if(!string.IsNullOrEmpty(this.imgPath)) {
			this.imgPath = string.Format(FORMAT_IMG_PATH, this.imgPath);
		}
		if(!string.IsNullOrEmpty(this.imgLargePath)) {
			this.imgLargePath = string.Format(FORMAT_IMG_PATH, this.imgLargePath);
		}
		if(this.quizImgPathList != null && this.quizImgPathList.Length > 0) {
			for(int i = 0; i < this.quizImgPathList.Length; i++) {
				// Empty entries are left as they are, which keeps every entry at its index.
				if(this.quizImgPathList[i].Length > 0) {
					this.quizImgPathList[i] = string.Format(FORMAT_IMG_PATH, this.quizImgPathList[i]);
				}
			}
		}
		if(!string.IsNullOrEmpty(this.fanImgPath)) {
			this.fanImgPath = string.Format(FORMAT_IMG_PATH, this.fanImgPath);
		}
	}

	public override bool validateData()
	{
		return true;
	}

	public void Release()
	{
		// Release reuses ReleaseLargeTexture, so the large texture is freed the same way on both
		// paths.
		ReleaseLargeTexture();

		Utils.DestroyTexture(this.imgTexture);

		if(this.imgGenreTextures != null && this.imgGenreTextures.Count > 0) {
			// The ref list overload handles the genre textures; the field is then set to null, so
			// a later Release finds nothing to free there.
			Utils.DestroyTexture(ref this.imgGenreTextures);
			this.imgGenreTextures = null;
		}

		Utils.DestroyTexture(this.imgFanTexture);
	}

	public void ReleaseLargeTexture()
	{
		Utils.DestroyTexture(this.imgLargeTexture);
	}
	#endregion
}
