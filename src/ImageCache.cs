/*
 * Stores and removes image files in Unity's temporary cache directory. Both write2Cache overloads
 * write to a randomly named temporary file first and then move it to the final name, and they skip
 * the write when the final file already exists. The async overload also rejects empty data and
 * reports failures through the RequestImageAction and exceptions. Other members build file paths,
 * check for cached files, and delete cached files, subdirectory contents or cookies.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using UnityEngine;

public class ImageCache
{
    public static string IMAGECACHE_PATH = Application.temporaryCachePath;
    /// <summary>
    /// File name suffix that DeleteImageCacheAll leaves in place.
    /// </summary>
    public static string DONT_DELETE_CACHEFILE_PASS = "com.android.opengl.shaders_cache";
    public bool isLoaded;

    public static bool checkImageExists(string imgName)
    {
        string src = IMAGECACHE_PATH + "/" + imgName;
        if (File.Exists(src))
        {
            return true;
        }
        return false;
    }

    public static string getCachePath(string imgName)
    {
        return string.Format("file://{0}/{1}", IMAGECACHE_PATH, imgName);
    }

    // 非同期ロードのバイナリはこちらを使用して下さい
    public static void write2Cache(string imgName, byte[] bytes, RequestImageAction action)
    {
        // Empty data raises ImageNotFoundException carrying the action, and nothing is written.
        if (bytes.Length <= 0)
        {
            ImageNotFoundException e = new ImageNotFoundException(action.imgName);
            e.action = action;
            throw e;
        }
        string mainPath = string.Format("{0}/{1}", IMAGECACHE_PATH, imgName);
        if (File.Exists(mainPath))
        {
            return;
        }
        // Temporary name built from elapsed game time in milliseconds and two random numbers from
        // 0 to 999.
        string tmpFileName = Convert.ToString(Time.time * 1000) + "_" + UnityEngine.Random.Range(0, 1000) + "_" + UnityEngine.Random.Range(0, 1000);
        string tmpPath = string.Format("{0}/{1}", IMAGECACHE_PATH, tmpFileName);
        // A failed write removes the temporary file if it exists, ignoring errors, then marks the
        // action finished and throws CacheException.
        try
        {
            File.WriteAllBytes(tmpPath, bytes);
        }
        catch (Exception)
        {
            //内容物ファイル作成に失敗したら、tmpファイルは削除を試みる
            try
            {
                if (File.Exists(tmpPath))
                {
                    File.Delete(tmpPath);
                }
            }
            catch (Exception)
            {
                //tmpファイルの削除に失敗した場合は無視
            }

            //RequestImageActionを終了し、イメージファイル作成失敗を例外で伝える

            action.isFinished = true;
            throw new CacheException();
        }
        action.isFinished = true;
        // The final file is checked again because another writer may have created it since the
        // first check; File.Move throws if the destination exists.
        if (!checkImageExists(imgName))
        {
            File.Move(tmpPath, mainPath);
        }
    }

    public static string getCachePath4FileIO(string imgName)
    {
        return string.Format("{0}/{1}", IMAGECACHE_PATH, imgName);
    }

    public static void DeleteImageCacheAtPath(string imgName)
    {
        string src = string.Format("{0}/{1}", IMAGECACHE_PATH, imgName);
        File.Delete(src);

    }

    /// <summary>
    /// Counts only files directly in the cache directory, not files in subdirectories.
    /// </summary>
    public static bool CheckImageCacheAvailable()
    {
        var fileCount = Directory.GetFiles(string.Format("{0}/", IMAGECACHE_PATH)).Length;
        return fileCount > 0;
    }

    /// <summary>
    /// The two counters are incremented but not read.
    /// </summary>
    public static void DeleteImageCacheAll()
    {
        //削除したファイルカウント
        int deleteFileCount = 0;
        //削除しなかったファイルカウント
        int notDeleteFileCount = 0;

        string src = string.Format("{0}/", IMAGECACHE_PATH);
        foreach (string file in Directory.GetFiles(src))
        {
            if (file.EndsWith(DONT_DELETE_CACHEFILE_PASS) == true)
            {
                notDeleteFileCount++;
            }
            else
            {
                File.Delete(file);
                deleteFileCount++;
            }
        }
    }

    /// <summary>
    /// Deletes every top-level file in the cache directory, including the shader cache file.
    /// </summary>
    public static void DeleteImageCacheAll_old()
    {
        string src = string.Format("{0}/", IMAGECACHE_PATH);
        foreach (string file in Directory.GetFiles(src))
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Empties files from the directory tree below path but leaves the directories; the first
    /// exception stops the deletion, and the exception is discarded.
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

    public static void DeleteCookie()
    {
        // The Cookies directory is the sibling of the cache directory.
        string src = string.Format("{0}/../Cookies/", IMAGECACHE_PATH);
        foreach (string file in Directory.GetFiles(src))
        {
            File.Delete(file);
        }
    }

    public static void write2Cache(string imgName, byte[] bytes)
    {
        string mainPath = string.Format("{0}/{1}", IMAGECACHE_PATH, imgName);

        // キャッシュ存在チェック
        if (File.Exists(mainPath))
        {
            return;
        }

        // アトミック性確保のためテンポラリファイルに書き込み
        string tmpFileName = Convert.ToString(Time.time * 1000) + "_" + UnityEngine.Random.Range(0, 1000) + "_" + UnityEngine.Random.Range(0, 1000);
        string tmpPath = string.Format("{0}/{1}", IMAGECACHE_PATH, tmpFileName);
        File.WriteAllBytes(tmpPath, bytes);

        // 書きこみ完了後、キャッシュファイルを書き換え
        if (!checkImageExists(imgName))
        {
            File.Move(tmpPath, mainPath);
        }
    }

    /// <summary>
    /// Copies each Texture2D under Resources/Tutorial into the cache as name.png; a texture that
    /// fails to encode or write is skipped.
    /// </summary>
    public static void CreateTutorialImageCache()
    {
        object[] outlist = Resources.LoadAll("Tutorial", typeof(Texture2D));
        for (int i = 0; i < outlist.Length; ++i)
        {
            try
            {
                string imgName = ((Texture2D)outlist[i]).name + ".png";
                write2Cache(imgName, ((Texture2D)outlist[i]).EncodeToPNG());
            }
            catch (Exception)
            {
                // 何もしない
            }
        }
    }

    /// <summary>
    /// Deletes one cached file by name and ignores any error.
    /// </summary>
    public static void FixCrushedCache(string imgName)
    {
        string src = string.Format("{0}/", IMAGECACHE_PATH) + imgName;
        try
        {
            if (File.Exists(src))
            {
                File.Delete(src);
            }
        }
        catch (Exception)
        {
            // 何もしない
        }
    }
}
