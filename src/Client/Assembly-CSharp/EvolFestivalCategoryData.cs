/*
 * Holds a contest category's title image name and comment; GetTitleImagePath builds
 * "contest/{name}.png" on each call and returns null, not empty, when no name is set.
 */
using UnityEngine;

public class EvolFestivalCategoryData : AbstractData
{
    private static readonly string FORMAT_TITLE_IMG_PATH = "contest/{0}.png";


    public string titleImagePath = string.Empty;

    public string comment = string.Empty;


    public string GetTitleImagePath()
    {
        if (!string.IsNullOrEmpty(titleImagePath))
        {
            return string.Format(FORMAT_TITLE_IMG_PATH, titleImagePath);
        }
        else
        {
            return null;
        }
    }


    public override bool validateData()
    {
        return true;
    }
}
