/*
 * Builds image asset paths under the "card/" root for a card name and swaps an exSprite's frame
 * image within its own atlas. Most path builders return an empty string for a null or empty name,
 * while the legendary and high-resolution ones return null. GetBigImagePath uses the
 * high-resolution path only when the rarity value is at least 11, high-quality texture mode is on
 * and the image cache holds that file; otherwise it falls back to GetImagePath.
 */
using UnityEngine;

public class Cards : MonoBehaviour
{
	const string PNG		= ".png";
	const string ROOT_DIR	= "card/";

	//枠
	public static void ReplaceFrame(exSprite sprite , int attr , int rarity = 1)
	{
		string name = string.Empty;
		name = Utils.GetFrameName(attr , rarity);
		// The frame name from Utils is looked up in the sprite's current atlas, and the resulting
		// index is passed straight to SetSprite.
		int index = sprite.atlas.GetIndexByName(name);
		sprite.SetSprite(sprite.atlas, index , false);
		sprite.Commit();
	}

	public static string GetImagePath(string card_name)
	{
		if(card_name == null || 0 >= card_name.Length)
		{
			return string.Empty;
		}

		// The name's last character picks the folder, so "abc_2" becomes "card/big/abc_2.png"; any
		// character other than 1, 2 or 3 selects "small/".
		string card_size_kind = card_name.Substring(card_name.Length - 1 , 1);
		
		string folder_name = (card_size_kind == "2") ? "big/"		:
							 (card_size_kind == "1") ? "middle/"	:
							 (card_size_kind == "3") ? "middle2/"	:
							 "small/";
		return ROOT_DIR + folder_name + card_name + PNG;
	}


	public static string GetExtraImagePath(string card_name)
	{
		if(card_name == null || 0 >= card_name.Length)
		{
			return string.Empty;
		}

		string folder_name = "extra/";
		return ROOT_DIR + folder_name + card_name + "_ex.png";
	}

	public static string GetExtra2ImagePath(string card_name)
	{
		if (card_name == null || 0 >= card_name.Length)
		{
			return string.Empty;
		}

		return string.Format("card/extra2/{0}_ex.png", card_name);
	}
	
	public static string GetEnemySubAttrImagePath(string card_name)
	{
		if(card_name == null || 0 >= card_name.Length)
		{
			return string.Empty;
		}
		
		string folder_name = "subAttr/";
		string end_str = "_sub";
		return ROOT_DIR + folder_name + card_name + end_str + PNG;
	}
	
	public static string GetLegendaryImagePath(string card_name)
	{
		if(string.IsNullOrEmpty(card_name))
		{
			return null;
		}

		string path = GetHighResolutionImagePath(card_name);
		if(!string.IsNullOrEmpty(path))
		{
			return path;
		}
		return null;
	}
	
	public static string GetHighResolutionImagePath(string card_name)
	{
		if(string.IsNullOrEmpty(card_name))
		{
			return null;
		}

		const string rootDir = "card/high/";
		return rootDir + card_name + "_high.png";
	}

	public static string GetBigImagePath(Consts.RARITY rarity, string bigCardName)
	{
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.I;

		if(11 <= (int)rarity && 
		   playerStatus != null && 
		   playerStatus.IsHighQualityTextureMode)
		{
			string path = Cards.GetLegendaryImagePath(bigCardName);
			if(!string.IsNullOrEmpty(path) && 
			   ImageCache.checkImageExists(System.IO.Path.GetFileName(path)))
			{
				return path;
			}
		}
		return Cards.GetImagePath(bigCardName);
	}

	public static string GetImagePathBySize(string card_name, int card_size_kind)
	{
		if (card_name == null || 0 >= card_name.Length)
		{
			return string.Empty;
		}
		
		string folder_name = (card_size_kind == (int)Consts.CardSizeKind.BIG) ? "big/" :
			(card_size_kind == (int)Consts.CardSizeKind.MIDDLE) ? "middle/" :
				(card_size_kind == (int)Consts.CardSizeKind.MIDDLE2) ? "middle2/" :
				"small/";

		// The suffix number matches the last-character codes in GetImagePath, so BIG with "abc"
		// gives "card/big/abc_2.png", the same path GetImagePath builds for "abc_2".
		int kind = (card_size_kind == (int)Consts.CardSizeKind.BIG)    ? 2 :
			   (card_size_kind == (int)Consts.CardSizeKind.MIDDLE ) ? 1 :
			   (card_size_kind == (int)Consts.CardSizeKind.MIDDLE2)   ? 3 : 0;
		return ROOT_DIR + folder_name + card_name + "_" + kind + PNG;
	}
}
