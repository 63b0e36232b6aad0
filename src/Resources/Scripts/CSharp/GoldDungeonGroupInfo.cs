/*
 * Parses a group's overview data, made up of the group record (banner, background asset and BGM
 * list) and a keyed map of unlocked products, then derives download lists from it. json2Data
 * builds the BGM entries sorted by order. It passes each product object, together with its numeric
 * key, to GoldDungeonProduct.json2Data. GetBGMList, GetVoiceList and GetTextureList walk the
 * parsed data afterwards, so they return empty lists until json2Data has filled gldGrDt or gldPd.
 */
using System;
using System.Collections.Generic;

public class GoldDungeonGroupInfo : AbstractData
{
	public Group gldGrDt;
	public GoldDungeonProduct[] gldPd;

	/// <summary>
	/// BGM情報
	/// </summary>
	public class BGM
	{
		// 番号
		public int order;
		// 種類
		public SoundManager.BGM asset;
		// バージョン
		public int ver;
        // イントロ種類
        public SoundManager.BGM introAsset;
        // イントロ再生部分の時間
        public float introBgmLength;

        // has intro.
        public bool HasIntro
        {
            get
            {
                // Needs both a non-negative intro asset and a positive length. An entry without
                // intr keeps asset 0 and length 0, so it is false, and an intr with no id gives
                // -1, which is also false.
                return (int)introAsset >= 0 && introBgmLength > 0f;
            }
        }
	}

	/// <summary>
	/// グループ全体の情報
	/// </summary>
	public class Group
	{
		// グループID
		public int id;
		// トップバナー画像
		public string bigBannerImg;
		// 背景BGM情報
		public BGM[] bgm;
        // 背景アセット名
        public string bBnrAstNm;
        // 背景アセットバージョン
        public int bBnrAstVer;
    }

	public GoldDungeonGroupInfo ()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// グループ全体データ
		JSONObject obj = jsonObject.GetField("gldGrDt");
		// When gldGrDt is absent the group stays null, and the BGM and banner getters skip it.
		if (obj != null)
		{
			this.gldGrDt = new Group();
			this.gldGrDt.id = getJsonIntField(obj, "id", 0);							// ID
			this.gldGrDt.bigBannerImg = getJsonStrField(obj, "bigBannerImg");			// トップバナー画像

			// BGM
			JSONObject bgmArray = obj.GetField("bgm");
			// A missing or empty bgm array leaves gldGrDt.bgm null.
			if (bgmArray != null && bgmArray.list != null && bgmArray.list.Count > 0)
			{
				this.gldGrDt.bgm = new BGM[bgmArray.list.Count];
				for (int i = 0; i < bgmArray.list.Count; i++)
				{
					JSONObject bgmObj = (JSONObject)bgmArray.list[i];
					BGM bgm = new BGM();
					bgm.order = getJsonIntField(bgmObj, "order", 0);						// BGM番号
					bgm.asset = (SoundManager.BGM)getJsonIntField(bgmObj, "asset", 0);		// アセット名
					bgm.ver = getJsonIntField(bgmObj, "ver", 0);							// バージョン

                    //BGM/ボイスパーティー用追加データ
                    //Group(gldGrDt) 内の bgm というデザイナー設定データに、「intr」データとしてイントロバージョンのBGM情報の登録
                    //「intr」が無ければ挿し代えBGMの設定はない
                    JSONObject oBgmIntorObj = bgmObj.GetField("intr");

                    // Without intr the intro fields keep their defaults, which HasIntro reads as
                    // no intro.
                    if(oBgmIntorObj != null)
                    {
                        bgm.introAsset = (SoundManager.BGM)getJsonIntField(oBgmIntorObj, "id", -1);    //挿し代えBGMのアセットID
                        bgm.introBgmLength = getJsonFloatField(oBgmIntorObj, "lngth", 0f);                         //挿し代えBGMの再生時間
                    }

					this.gldGrDt.bgm[i] = bgm;
				}

				// Sorts ascending by order, so orders 3, 1, 2 come out as 1, 2, 3. Array.Sort is
				// not stable, so entries with equal order may swap places.
				Array.Sort(this.gldGrDt.bgm, (BGM a, BGM b) =>
				{
					return a.order - b.order;
				});
			}

            // 背景アセット名
            this.gldGrDt.bBnrAstNm = getJsonStrField(obj, "bBnrAstNm");
            // 背景アセットバージョン
            this.gldGrDt.bBnrAstVer = getJsonIntField(obj, "bBnrAstVer", 0);
        }

		// ギャルド開放済み商品データ
		JSONObject gldPdData = jsonObject.GetField("gldPd");
		// gldPd is an object keyed by product id, so the keys and list collections are read in
		// parallel by index.
		if (gldPdData != null && gldPdData.keys != null && gldPdData.keys.Count > 0)
		{
			this.gldPd = new GoldDungeonProduct[gldPdData.keys.Count];
			for (int i = 0; i < gldPdData.keys.Count; i++)
			{
				string id = (string)gldPdData.keys[i];
				JSONObject gldPdObj = (JSONObject)gldPdData.list[i];

				GoldDungeonProduct data = new GoldDungeonProduct();
				int nId;
				// The TryParse result is ignored, so a key that is not an integer gives the
				// product an id of 0.
				int.TryParse(id, out nId);
				data.json2Data(nId, gldPdObj);
				this.gldPd[i] = data;
			}
		}
	}

	/// <summary>
	/// 検証
	/// </summary>
	public override bool validateData()
	{
		return true;
	}

	/// <summary>
	/// 取得できるBGMのリストを返す
	/// </summary>
	/// <returns>The BGM list.</returns>
	public List<SoundManager.BGM> GetBGMList()
	{
        // ループバージョン
		List<SoundManager.BGM> bgmList = new List<SoundManager.BGM>();
		if (this.gldGrDt != null && this.gldGrDt.bgm != null)
		{
			foreach (BGM bgmData in this.gldGrDt.bgm)
			{
				// The loop asset is always added, followed directly by its intro asset when
				// HasIntro is true. For example, two entries where only the first has an intro
				// give three items.
				bgmList.Add(bgmData.asset);

                //入力したBGM データ内にbgmIntro(イントロ) が入っていたら追加
                if (bgmData.HasIntro == true)
                {
                    // イントロバージョン
                    bgmList.Add(bgmData.introAsset);
                }
			}
		}

		return bgmList;
	}

	/// <summary>
	/// 取得できるボイスのリストを返す
	/// </summary>
	/// <returns>The voice list.</returns>
	public List<string> GetVoiceList()
	{
		List<string> voiceList = new List<string>();
		if (this.gldPd != null)
		{
			foreach (GoldDungeonProduct gldPdObj in this.gldPd)
			{
				// Products without voices are skipped. Voices are added in array order, not sorted
				// by their order field.
				if (gldPdObj.voice != null)
				{
					foreach (GoldDungeonProduct.Voice voice in gldPdObj.voice)
					{
						voiceList.Add(voice.asset);
					}
				}
			}
		}

		return voiceList;
	}

	/// <summary>
	/// 取得できるバナー画像のリストを返す
	/// </summary>
	/// <returns>The texture list.</returns>
	public List<string> GetTextureList()
	{
		// グループ全体
		List<string> textureList = new List<string>();
		// The group top banner comes first. Then, for each product, its event area's big banner
		// and drawer banner are added, each only when its name is non-empty.
		if (this.gldGrDt != null && !string.IsNullOrEmpty(this.gldGrDt.bigBannerImg))
		{
			// ex) gid0_000000
			string path = EL_Singleton<PathManager>.GetInstance().GetImagePath(this.gldGrDt.bigBannerImg, PathManager.ImageHeader.GOLD_DUNGEON_TOP_BANNER);
			textureList.Add(path);
		}

		// 開放先エリア
		if (this.gldPd != null)
		{
			foreach (GoldDungeonProduct gldPdObj in this.gldPd)
			{
				GoldDungeonProduct.Dungeon dungeon = gldPdObj.eventDungeon;
				// A product without an eventDungeon adds nothing to the list.
				if (dungeon == null)
					continue;

				if (!string.IsNullOrEmpty(dungeon.bigBannerImg))
				{
					// ex) gbn0_000000
					string path = EL_Singleton<PathManager>.GetInstance().GetImagePath(dungeon.bigBannerImg, PathManager.ImageHeader.EVENT_BIGBANNER);
					textureList.Add(path);
				}
				if (!string.IsNullOrEmpty(dungeon.bannerImg))
				{
					// ex) ebn0_000000
					string path = EL_Singleton<PathManager>.GetInstance().GetImagePath(dungeon.bannerImg, PathManager.ImageHeader.EVENT_BANNER);
					textureList.Add(path);
				}
			}
		}

		return textureList;
	}
}
