using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// All manner of Utility functions I can think
/// </summary>
public static class EvmevanUtilities
{
    #region KeyDefinitions
    public const string CRAYON_UNLOCK = "CrayonUnlock";
    public const string DRAWABLE_TAG = "Drawable";
    public const string PRELOAD_KEY = "Preload";
    public const string CLEAR_CACHE_KEY = "ClearCacheIndex";
    #endregion

    #region ================ General Utility Functions  ===========================
    private const string renamingPattern = "_{0}";
    public const string COLORALIVE_CRAYONS_DATASET = "QCAR/EvmevanData/DataSet/EvmevanColorAlive.xml";

    /// <summary>
    /// A list of languages that print R-L instead of Left-To-Right
    /// </summary>
    public static HashSet<string> ReverseLanguageTable = new HashSet<string>(new string[]{"Hebrew","Arabic" });

    /// <summary>
    /// Save a texture to a file (Used to export drawing as finished texture)
    /// 
    /// </summary>
    /// <param name="texture">The Texture</param>
    /// <param name="saveDirectory">The directory to save to</param>
    /// <returns>The save path</returns>
    public static string SaveTexture(Texture2D texture, string saveDirectory, bool overwrite = false)
    {
        // The name returned is one that did not exist when checked, so CreateNew normally
        // succeeds. Create is used only when overwrite is true.
        string path = NextAvailableFilename(saveDirectory + "/" + texture.name+".png");
        byte[] _bytes = texture.EncodeToPNG();
        FileStream file;
        if(overwrite)
        {
            //Override existing file
            file = System.IO.File.Open(path,FileMode.Create);
        }
        else
        {
            file = System.IO.File.Open(path, FileMode.CreateNew);
        }
        BinaryWriter writer = new BinaryWriter(file);
        writer.Write(_bytes);
        // Closing the FileStream flushes the written bytes to disk. The writer itself is never
        // closed.
        file.Close();
        return path;
    }


    /// <summary>
    /// Clears the cachDirectory so that it can be re-genereated on epic fail (safety)
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static bool DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Copies a file to a new location (during the save operation)
    /// </summary>
    /// <param name="originLocation"></param>
    /// <param name="saveDirectory"></param>
    /// <param name="targetID"></param>
    /// <returns></returns>
    public static string CopyFile(string originLocation, string saveDirectory, string targetID)
    {
        // Backslashes become '/' so the split below finds the file name in Windows paths too.
        if(originLocation.Contains("\\"))
        {
            //Standardize file path
            originLocation = originLocation.Replace("\\", "/");
        }        
        // The extension is the text after the last '.' of the file name. For example,
        // "C:\a\img.jpg" with targetID "42" gives "42.jpg". A name with no dot is used whole, so
        // "img" gives "42.img".
        string fileName = targetID + "." +
            originLocation.Split(new char[] { '/' }).Last().Split(new char[]{'.'}).Last(); //((ImageTarget file extension))
        string saveDestination = saveDirectory + "/" + fileName;
        try
        {
            // Overwrite is on, so saving the same targetID again replaces the earlier copy.
            File.Copy(originLocation, saveDestination,true);
            Debug.LogWarning("New save location: Went from: " + originLocation + " too: " + saveDestination);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // An empty string tells the caller that the copy failed.
            return string.Empty;
        }
        return saveDestination;

    }

    public static void CreateDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        else
        {
            Debug.Log(path+" Exists");
        }
    }

    /// <summary>
    /// Exports a scriptable object as JSON if possible
    /// (Since it's inside of reflection code, not all Scriptable objects can be exported)
    /// </summary>
    /// <param name="t">The scriptable object</param>
    /// <param name="fileName">the filepath to save to</param>
    public static void ExportJSON(object t, string fileName)
    {
        Debug.LogWarning("Can't Export JSON on live Device.....Editor only.....maybe'");
    }

    public static bool FileExist(string location)
    {
        return File.Exists(location);
    }

    /// <summary>
    /// Compares 2 colors channel by channel
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    /// <returns></returns>
    public static bool CompareColors(Color32 first, Color32 second)
    {
        return first.r == second.r && first.g == second.g && first.b == second.b && first.a == second.a;
    }

    /// <summary>
    /// Iterative renaming function for saving images
    /// </summary>
    /// <returns>
    /// If input is   Texture.extenstion,
    ///  Will return  Texture_#.extension
    /// </returns>
    public static string NextAvailableFilename(string path)
    {
        // Short-cut if already available
        if (!System.IO.File.Exists(path))
            return path;

        // If path has extension then insert the postfix before the extension, otherwise append at the end
        if (Path.HasExtension(path))
            return GetNextFilename(path.Insert(path.LastIndexOf(Path.GetExtension(path)), renamingPattern));

        // Without an extension, "_{0}" is appended to the end of the path. With one, as above, it
        // goes before the extension: "dir/img.png" becomes the pattern "dir/img_{0}.png".
        return GetNextFilename(path + renamingPattern);
    }

    /// <summary>
    /// Tries to do a 1 to 1  Conversion for path ie you start with C:/User/Someone/Render/crayons/image.png,
    /// Convert will return Render/crayons/image.png, using EvmevanManager.BaseDirectory
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string ConvertToRelativePath(string path)
    {
        int startIndex = path.IndexOf(EvmevanManager.Instance.ContentManager.BaseDirectory);

        // Index 0 returns the path unchanged, which is the same result as Substring(0). A path
        // that does not contain the base directory (-1) is also returned unchanged.
        if (startIndex > 0)
        {
            return path.Substring(startIndex);
        }
        return path;
    }

    /// <summary>
    /// Finds the next available file-name (simple incrimental search)
    /// </summary>
    /// <param name="pattern"></param>
    /// <returns></returns>
        #region Next available file-name search
    private static string GetNextFilename(string pattern)
    {
        string tmp = string.Format(pattern, 1);
        // A pattern without "{0}" formats to itself, and an empty string is returned.
        if (tmp == pattern)
            return string.Empty;

        if (!File.Exists(tmp))
            return tmp; // short-circuit if no matches

        // Invariant: number min exists, number max does not. The loop assumes files are numbered
        // without gaps, so a gap can be reused.
        int min = 1, max = 2; // min is inclusive, max is exclusive/untested

        // Doubling finds a free upper bound. For example, with _1.._5 present, the bounds go 2, 4,
        // 8, so min = 4 and max = 8.
        while (File.Exists(string.Format(pattern, max)))
        {
            min = max;
            max *= 2;
        }

        // This is a binary search until the bounds are adjacent. For the example above, 6 is
        // missing, so max = 6. Then 5 exists, so min = 5, and "_6" is returned.
        while (max != min + 1)
        {
            int pivot = (max + min) / 2;
            if (File.Exists(string.Format(pattern, pivot)))
                min = pivot;
            else
                max = pivot;
        }

        return string.Format(pattern, max);
    }
        #endregion
    #endregion
}
