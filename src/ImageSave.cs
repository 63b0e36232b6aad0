using System;
using System.IO;
using UnityEngine;

public class ImageSave
{
    /// <summary>
    /// This field is static and not readonly, so assigning it changes the location for every later
    /// path call.
    /// </summary>
    public static string SAVE_DIR_PATH = Application.persistentDataPath;
    public bool isLoaded;

    public static string GetImagePath(string imgName)
    {
        return string.Format("file://{0}/{1}", SAVE_DIR_PATH, imgName);
    }

    public static string GetImagePath4FileIO(string imgName)
    {
        return string.Format("{0}/{1}", SAVE_DIR_PATH, imgName);
    }

    public static bool Exists(string imgName)
    {
        string src = GetImagePath4FileIO(imgName);
        if (File.Exists(src))
        {
            return true;
        }
        return false;
    }

    public static void Save(string imgName, byte[] bytes)
    {
        string mainPath = GetImagePath4FileIO(imgName);

        // キャッシュ存在チェック
        if (File.Exists(mainPath))
        {
            return;
        }

        // アトミック性確保のためテンポラリファイルに書き込み
        string tmpFileName = Convert.ToString(Time.time * 1000) + "_" + UnityEngine.Random.Range(0, 1000) + "_" + UnityEngine.Random.Range(0, 1000);
        string tmpPath = GetImagePath4FileIO(tmpFileName);
        File.WriteAllBytes(tmpPath, bytes);

        // 書きこみ完了後、キャッシュファイルを書き換え
        if (!Exists(imgName))
        {
            File.Move(tmpPath, mainPath);
        }
    }

    public static byte[] Load(string imgName)
    {
        string mainPath = GetImagePath4FileIO(imgName);

        // キャッシュ存在チェック
        if (!File.Exists(mainPath))
        {
            // A missing file returns an empty array instead of null, so callers should test
            // Length.
            return new byte[0];
        }

        return File.ReadAllBytes(mainPath);
    }

    public static void Delete(string imgName)
    {
        string src = GetImagePath4FileIO(imgName);
        File.Delete(src);
    }

    /// <summary>
    /// Only files at the top level are deleted, and subdirectories are left untouched.
    /// </summary>
    public static void DeleteAll()
    {
        string src = string.Format("{0}/", SAVE_DIR_PATH);
        foreach (string file in Directory.GetFiles(src))
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The walk deletes files depth-first but leaves every directory in place, and any exception
    /// silently ends it.
    /// </summary>
    public static void DeleteFileRecursive(string path)
    {

        try
        {
            //ディレクトリを再帰的削除
            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                DeleteFileRecursive(dir);
            }
            //ファイルを削除
            foreach (string file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }
        }
        catch (Exception)
        {
        }

    }
}
