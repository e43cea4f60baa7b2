/*
 * Mixed utilities. An upgrade-stat curve maps a step from 1 to maxStep onto minValue..maxValue.
 * SharpZipLib extraction skips entries that resolve outside the output folder, checked through
 * IsInsideFolder. The rest are file and folder deletion, a flat folder copy and a
 * Hashtable-to-Dictionary conversion.
 */
using UnityEngine;

using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

public class GlobalHelper
{
    public static int GetNextValueByGraph(EUpgradeStatGraph type, int currentStep, int minValue, int maxValue, int maxStep)
    {
        // In a local session the graph is forced to Normal, so the server exponents below are
        // never read.
        if (Root.Instance.IsLocal() == true)
        {
            type = EUpgradeStatGraph.Normal;
        }

        switch (type)
        {
            case EUpgradeStatGraph.Normal:
                {
                    // Linear: t = (currentStep - 1) / (maxStep - 1), which Lerp clamps to 0..1.
                    // Example: min 10, max 100, maxStep 10, step 4 gives t = 3/9 and 10 + 90/3 =
                    // 40.
                    float fValue = Mathf.Lerp(minValue, maxValue, (float)(currentStep - 1) / (float)(maxStep - 1));
                    // AwayFromZero turns a halfway value such as 42.5 into 43 rather than the even
                    // 42.
                    return (int)System.Math.Round(fValue, System.MidpointRounding.AwayFromZero);
                }
            case EUpgradeStatGraph.LatePeak:
                {
                    float fPower = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>("etc", "upgradeStatGraphLatePeak");
                    // These two lines reduce to min + (max - min) * t^(1 + fPower), with t as in
                    // the linear case and no clamping. Example with fPower 1, min 10, max 100,
                    // maxStep 10, step 4: t = 1/3, t^2 = 0.111, result 20. At step maxStep, t is 1
                    // and the result is maxValue whatever the exponent.
                    float fValue = (Mathf.Pow(((float)(currentStep - 1) * (float)(maxStep) / ((float)maxStep - 1.0f)), fPower)) / (float)Mathf.Pow(maxStep, fPower);
                    fValue = (float)minValue + (float)(currentStep - 1) * ((float)(maxValue - minValue) / ((float)(maxStep - 1 > 0 ? maxStep - 1 : 1)) * fValue);
                    return (int)System.Math.Round(fValue, System.MidpointRounding.AwayFromZero);
                }
            case EUpgradeStatGraph.EarlyPeak:
                {
                    float fPower = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>("etc", "upgradeStatGraphEarlyPeak");
                    // Same formula as LatePeak but with its own server exponent. Step 1 or below
                    // returns minValue without evaluating the power term.
                    if (currentStep <= 1)
                        return minValue;

                    float fValue = (Mathf.Pow(((float)(currentStep - 1) * (float)(maxStep) / ((float)maxStep - 1.0f)), fPower)) / (float)Mathf.Pow(maxStep, fPower);
                    fValue = (float)minValue + (float)(currentStep - 1) * ((float)(maxValue - minValue) / ((float)(maxStep - 1 > 0 ? maxStep - 1 : 1)) * fValue);
                    return (int)System.Math.Round(fValue, System.MidpointRounding.AwayFromZero);
                }
            default:
                {
                    float fValue = Mathf.Lerp(minValue, maxValue, (float)(currentStep - 1) / (float)(maxStep - 1));
                    return (int)System.Math.Round(fValue, System.MidpointRounding.AwayFromZero);
                }
        }
    }

    public static void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
    {
        ZipFile zf = null;
        try
        {
            FileStream fs = File.OpenRead(archiveFilenameIn);
            zf = new ZipFile(fs);
            if (!string.IsNullOrEmpty(password))
            {
                zf.Password = password;     // AES encrypted entries are handled automatically
            }
            foreach (ZipEntry zipEntry in zf)
            {
                if (!zipEntry.IsFile)
                {
                    // Ignore directories
                    continue;
                }
                string entryFileName = zipEntry.Name;
                // Path.Combine returns an absolute entry name unchanged, and ".." parts can climb
                // out of outFolder; the check below catches both once GetFullPath resolves them.
                string fullZipToPath = Path.Combine(outFolder, entryFileName);
                if (!IsInsideFolder(outFolder, fullZipToPath))
                {
                    // Ignore entries that resolve outside the output folder
                    continue;
                }

                byte[] buffer = new byte[4096];     // 4K is optimum
                Stream zipStream = zf.GetInputStream(zipEntry);

                string directoryName = Path.GetDirectoryName(fullZipToPath);
                // GetDirectoryName is empty only when outFolder is empty and the entry has no
                // folder part.
                if (directoryName.Length > 0)
                    Directory.CreateDirectory(directoryName);

                // Unzip file in buffered chunks. This is just as fast as unpacking
                // to a buffer the full size of the file, but does not waste memory.
                // The "using" will close the stream even if an exception occurs.
                using (FileStream streamWriter = File.Create(fullZipToPath))
                {
                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                }
            }
        }
        finally
        {
            if (zf != null)
            {
                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                zf.Close(); // Ensure we release resources
            }
        }
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // An empty folder means the current directory. The trailing separator stops a base of
        // /data/out from accepting /data/outside/x as a prefix. The comparison is ordinal, so it
        // is case-sensitive.
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            basePath += Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
    }

    public static void DeleteFile(string targetPath)
    {
        File.Delete(targetPath);
    }
    #region Folder
    public static void DeleteFolder(string targetPath)
    {
        if (Directory.Exists(targetPath) == false)
            return;

        // The true argument deletes all contents recursively.
        Directory.Delete(targetPath, true);
    }

    public static void DeleteFilesInFolder(string targetPath)
    {
        if (Directory.Exists(targetPath) == false)
            return;

        // Only files directly in the folder are deleted; subfolders and their files remain.
        DirectoryInfo directory = new DirectoryInfo(targetPath);

        foreach (FileInfo file in directory.GetFiles())
        {
            // The read-only attribute is cleared first because deleting a read-only file fails
            // otherwise.
            file.IsReadOnly = false;
            file.Delete();
        }
    }

    public static bool CopyFolder(string sourcePath, string targetPath)
    {
        // The target is created before the source is checked, so a missing source still leaves an
        // empty target folder and returns false.
        if (Directory.Exists(targetPath) == false)
            Directory.CreateDirectory(targetPath);

        if (Directory.Exists(sourcePath) == false)
            return false;

        //디렉토리 내에 파일 복사 
        string[] files = Directory.GetFiles(sourcePath);
        foreach (string file in files)
        {
            string extension = Path.GetExtension(file);
            string fileName = Path.GetFileName(file);
            string destFileName = Path.Combine(targetPath, fileName);
            // Only top-level files are copied, and files with the same name are overwritten;
            // subfolders are not copied.
            File.Copy(file, destFileName, true);
        }

        return true;
    }
    #endregion

    public static Dictionary<K, V> HashtableToDictionary<K, V>(System.Collections.Hashtable table)
    {
        Dictionary<K, V> dict = new Dictionary<K, V>();
        foreach (System.Collections.DictionaryEntry kvp in table)
        {
            // Each key and value is cast, so an entry of another type throws InvalidCastException,
            // and a null value cannot become a value-type V.
            dict.Add((K)kvp.Key, (V)kvp.Value);
        }
        return dict;
    }
}
