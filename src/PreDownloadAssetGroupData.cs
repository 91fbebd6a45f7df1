/*
 * Downloads a group of asset paths in batches through IOManager and, if a subfolder is set, moves
 * each downloaded file into that folder under the persistent data path. Create registers the group
 * with ApplicationManager as an element to wait for, copies the paths into a queue and starts the
 * first batch. Each completed batch starts the next one, and the wait is released when the queue
 * runs out. Equality depends on the subfolder and the set of paths, regardless of order or
 * DownloadCount.
 */
using Galdarix.PreloadingElements;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Represents a set of asset paths that can be preloaded.
/// </summary>
public class PreDownloadAssetGroupData
{
    /// <summary>
    /// Slash characters considered when combining path values.
    /// </summary>
    private static readonly char[] SLASH_CHARACTERS = new[] { '\\', '/' };



    /// <summary>
    /// Gets the subfolder to which these assets should be saved.
    /// </summary>
    public string SubFolder { get; private set; }

    /// <summary>
    /// Gets the number of files to download at one time.
    /// </summary>
    public int DownloadCount { get; private set; }

    /// <summary>
    /// Gets a collection of asset paths to preload.
    /// </summary>
    public ReadOnlyCollection<string> AssetPaths
    {
        // Builds a fresh snapshot on each call, so later changes to the set do not show in it;
        // null while assetPaths is null.
        get { return this.assetPaths == null ? null : new ReadOnlyCollection<string>(this.assetPaths.ToArray()); }
    }



    /// <summary>
    /// The current preloading status.
    /// </summary>
    private PreloadingElementsStatus preloadingWaitingStatus;

    /// <summary>
    /// The assets to download.
    /// </summary>
    private HashSet<string> assetPaths;

    /// <summary>
    /// A temporary storage of paths to download to empty <see cref="assetPaths"/> without modifying it.
    /// </summary>
    private readonly List<string> pathsToDownload = new List<string>();



    /// <summary>
    /// Creates this manager's needed data.
    /// </summary>
    public void Create()
    {
        // With nothing to download, no wait is registered, so the loader is never held up by an
        // empty group.
        if (this.assetPaths == null || this.assetPaths.Count <= 0)
            return;

        // Releases any wait left from an earlier Create before registering a new one, so the group
        // holds at most one.
        this.CallAndClearLoadingStatus();
        this.preloadingWaitingStatus = ApplicationManager.WaitForElementToLoad(this);

        this.pathsToDownload.AddRange(this.assetPaths.ToArray());
        // If no batch could start, for example when all paths are null or DownloadCount is
        // negative, the wait just registered is released at once.
        if (!this.LoadNextGroup())
            this.CallAndClearLoadingStatus();
    }

    /// <summary>
    /// Checks if there are more assets to download.
    /// If there are, this will load up to <see cref="DownloadCount"/> more.
    /// </summary>
    /// <returns>True if loading of more assets has begun.</returns>
    private bool LoadNextGroup()
    {
        if (this.pathsToDownload.Count == 0)
            return false;

        if (this.DownloadCount < 0)
        {
            Utilities.Log.Error("PreDownloadAssetGroupData: LoadNextGroup: DownloadCount cannot be less than 0.");
            return false;
        }

        List<string> pathsToDownloadInGroup = new List<string>();
        // Takes paths from the front until the batch holds DownloadCount paths or the queue is
        // empty; 0 means no limit, so everything goes in one batch. With five paths and
        // DownloadCount 2, the batches hold 2, 2 and 1. Null paths are dropped and do not count
        // toward the limit.
        do
        {
            string path = this.pathsToDownload[0];
            this.pathsToDownload.RemoveAt(0);

            if (path != null)
                pathsToDownloadInGroup.Add(path);
            else
                Utilities.Log.Error("PreDownloadAssetGroupData: LoadNextGroup: A path was null.");

            if (this.pathsToDownload.Count == 0)
                break;
        } while (pathsToDownloadInGroup.Count < this.DownloadCount || this.DownloadCount == 0);

        // Reached only when every path taken was null and the queue is now empty.
        if (pathsToDownloadInGroup.Count == 0)
            return false;

        // The callback starts the next batch, so each batch begins only after the previous one
        // completes.
        IOManager.Download(pathsToDownloadInGroup.ToArray(), this.HandleDataSetIORequestComplete);
        return true;
    }

    /// <summary>
    /// Checks for equality with another object.
    /// </summary>
    /// <param name="obj">An object to compare with.</param>
    /// <returns>True if the objects are equal.</returns>
    public override bool Equals(object obj)
    {
        PreDownloadAssetGroupData otherData = obj as PreDownloadAssetGroupData;
        // Paths are compared as sets, so order does not matter, and a null path list equals an
        // empty one.
        return (otherData != null) && (otherData.SubFolder == this.SubFolder)
            && new HashSet<string>(otherData.AssetPaths ?? Enumerable.Empty<string>()).SetEquals(this.AssetPaths ?? Enumerable.Empty<string>());
    }

    /// <summary>
    /// Provides a debug description of this object.
    /// </summary>
    /// <returns>A string description of this object.</returns>
    public override string ToString()
    {
        ReadOnlyCollection<string> ourPaths = (this.AssetPaths);
        StringBuilder builder = new StringBuilder("<PreDownloadAssetGroupData>\n\t<AssetsPaths>\n");
        if (ourPaths != null)
            foreach (string ourPath in ourPaths)
                builder.AppendFormat("\t\t<{0}>\n", ourPath);
        builder.AppendFormat("\t</AssetsPaths>\n\t<SubFolder={0}>\n</PreDownloadAssetGroupData>", this.SubFolder);

        return builder.ToString();
    }

    /// <summary>
    /// Generates a hash code for this object.
    /// </summary>
    /// <returns>The hash code.</returns>
    public override int GetHashCode()
    {
        ReadOnlyCollection<string> ourPaths = this.AssetPaths;
        if ((ourPaths == null) || (ourPaths.Count == 0))
            return -1;

        // XOR does not depend on order, which matches the set comparison in Equals; null and empty
        // lists both hash to -1, consistent with Equals treating them alike.
        int hashcode = 7919;
        foreach (string ourPath in ourPaths)
            hashcode ^= (ourPath != null) ? ourPath.GetHashCode() : -1;
        return hashcode;
    }

    /// <summary>
    /// Call for ApplicationManager and clear preloadingWaitingStatus if it exists.
    /// </summary>
    private void CallAndClearLoadingStatus()
    {
        if (this.preloadingWaitingStatus != null)
        {
            if (this.preloadingWaitingStatus.StillWaiting)
                ApplicationManager.StopWaitingForElementToLoad(this);
            this.preloadingWaitingStatus = null;
        }
    }

    /// <summary>
    /// Called when the IOManager finishes downloading a set of asset paths.
    /// </summary>
    /// <param name="requestedURLs">A batch of downloaded assets.</param>
    /// <param name="error">Error string. Null or empty if no error.</param>
    private void HandleDataSetIORequestComplete(string[] requestedURLs, string error)
    {
        // The next batch starts, or the wait is released, before this batch's results are handled,
        // so an error here does not stall the group; for the last batch the wait ends before its
        // files are moved.
        if (!this.LoadNextGroup())
            this.CallAndClearLoadingStatus();

        if (!string.IsNullOrEmpty(error))
        {
            Utilities.Log.Error(string.Format("PreDownloadAssetGroupData: HandleDataSetIORequestComplete: Received error on IO complete of \"{0}\"", error));
            return;
        }

        // Without a subfolder the files stay where IOManager saved them.
        if (string.IsNullOrEmpty(this.SubFolder))
            return;

        string directoryPath = ConvertPathSlashes(this.GetFullSubFolderPath());
        if (!Directory.Exists(directoryPath))
            Directory.CreateDirectory(directoryPath);

        foreach (string requestedURL in requestedURLs)
            this.MoveToSubFolder(requestedURL);
    }

    /// <summary>
    /// Returns the specified subfolder as an absolute path.
    /// </summary>
    /// <returns>A full path.</returns>
    private string GetFullSubFolderPath()
    {
        return Path.Combine(Application.persistentDataPath, this.SubFolder);
    }

    /// <summary>
    /// Converts slashes in the given path to either windows ('\\') or unix ('/').
    /// </summary>
    /// <param name="path">Any valid or invalid path.</param>
    /// <returns>The path with specific slashes.</returns>
    private static string ConvertPathSlashes(string path)
    {
        // Replaces every slash that is not the platform separator; where the separator is '/',
        // "a\\b/c" becomes "a/b/c". Null or empty input is returned unchanged.
        return string.IsNullOrEmpty(path) ? path : SLASH_CHARACTERS.Where(slashCharacter => Path.DirectorySeparatorChar != slashCharacter).Aggregate(path, (current, slashCharacter) => current.Replace(slashCharacter, Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// Moves the file at the path to this data's subfolder by the same file name.
    /// </summary>
    /// <param name="filePath">A valid path to a file.</param>
    private void MoveToSubFolder(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            Utilities.Log.Error("PreDownloadAssetGroupData: MoveToSubFolder: Received null or empty file path.");
            return;
        }

        string fileName = Path.GetFileName(filePath);
        if (string.IsNullOrEmpty(fileName))
        {
            Utilities.Log.Error(string.Format("PreDownloadAssetGroupData: MoveToSubFolder: Could not get the file name from the file path \"{0}\".", filePath));
            return;
        }

        string subFolderPath = ConvertPathSlashes(Path.Combine(GetFullSubFolderPath(), fileName));
        // IOManager's local path for the URL is where the download currently sits; if it already
        // equals the target, the file is in place.
        string relativeFilePath = ConvertPathSlashes(IOManager.GetLocalPath(filePath));
        if (string.CompareOrdinal(relativeFilePath, subFolderPath) == 0)
            return;

        // A copy kept from before a cache clear is replaced by the new download.
        File.Delete(subFolderPath);
        // File.Move throws when the destination exists, which is why the target is deleted first;
        // File.Delete does nothing if the file is absent.
        File.Move(relativeFilePath, subFolderPath);
        // Records the new location so later cache lookups of this URL find the moved file.
        IOManager.UpdateCacheLocalPath(filePath, subFolderPath);
    }
}
