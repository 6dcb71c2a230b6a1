/*
 * Reads and writes game files in two places: assets bundled under Resources, and per-device
 * permanent storage under Application.persistentDataPath. Every path comes from GetFilePath, which
 * picks a folder named after the FileType, creates permanent folders on demand and appends the
 * type's extension, so callers pass bare file names. Missing files read back as an empty string
 * rather than failing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class FileStorage
{
	#region Delegates
	public static event Action<string, List<string>> allFilesRetrieved;
	#endregion
	
	public static void Save(string filename, bool overwrite, FileType type, object obj)
    {
        string finalFilePath = GetFilePath(FileLocation.Permanent, type, filename);
		
		// cannot overwrite
		if( !overwrite && File.Exists(finalFilePath) )
		{
			return;
		}

        switch (type)
        {
            case FileType.Text:
                File.WriteAllText(finalFilePath, (obj as string));
                break;
            case FileType.Image:
                break;
        }
    }

	/// <summary>
	/// Takes a Unity3D Object and saves it into the game's permanent storage
	/// </summary>
	public static void Save(string filename, bool overwrite, UnityEngine.Object obj)
	{
        string finalFilePath = GetFilePath(FileLocation.Permanent, FileType.CustomMesh, filename);
		
		// cannot overwrite
		if( !overwrite && File.Exists(finalFilePath) )
		{
			return;
		}

	}

    public static string GetText(FileLocation location, string fileName, string subDirectory = "")
    {
        string ret = string.Empty;

        switch (location)
        {
            case FileLocation.Bundle:

                // Resources.Load takes a path relative to a Resources folder without an extension,
                // so the suffix is left off: file "levels" in subdirectory "x" becomes
                // "Text/x/levels".
                string resourceFilePath = GetFilePath(location, FileType.Text, fileName, subDirectory, false);
                TextAsset resourceFile = Resources.Load(resourceFilePath) as TextAsset;

                if (resourceFile != null)
                {
                    ret = resourceFile.text;
                }
                break;

            case FileLocation.Permanent:

                // subDirectory is used only for bundle paths, so a permanent read always looks
                // directly in the Text folder; for example, "scores" becomes
                // persistentDataPath/Text/scores.txt.
                string permanentFilePath = GetFilePath(location, FileType.Text, fileName, subDirectory);

                if (File.Exists(permanentFilePath))
                {
                    ret = File.ReadAllText(permanentFilePath);
                }
                break;
        }

        return ret;
    }

    // File Paths

    private static string GetFilePath(FileLocation location, FileType type, string fileName, string subDirectory = "", bool addSuffix = true)
    {
        string ret = string.Empty;

        switch (location)
        {
            case FileLocation.Bundle:
                ret = Path.Combine(type.ToString(), subDirectory);
                break;
            case FileLocation.Permanent:
				// Custom meshes go to the relative folder Assets/Custom/ instead of
				// persistentDataPath. Either folder is created here if absent, so every permanent
				// save or read has a directory.
				if( type == FileType.CustomMesh )
				{
					ret = "Assets/Custom/";
				}
				else
				{
                	ret = Application.persistentDataPath + "/" + type.ToString();
				}
				
                if (!File.Exists(ret))
                {
                    Directory.CreateDirectory(ret);
                }
                break;
        }

        // An empty fileName returns only the folder path.
        if (!string.IsNullOrEmpty(fileName))
        {
            ret = Path.Combine(ret, fileName + (addSuffix ? GetSuffix(type) : string.Empty));
        }

        return ret;
    }

    public static string GetSuffix(FileType type)
    {
        string ret = string.Empty;

        switch(type)
        {
            case FileType.Text:
                ret = ".txt";
                break;
            case FileType.Image:
                ret = ".png";
                break;
			case FileType.CustomMesh:
                ret = ".asset";
				break;
        }

        return ret;
    }
}
