/*
 * Overridable wrapper over file lookup, existence checks and directory creation, so an in-memory
 * listing such as CDummyFileSystem can stand in.
 */
using System.IO;

public class CNWFileSystem
{
	public virtual FileInfo[] Get(string dir, string pattern)
	{
		// A blank directory yields an empty array instead of reaching DirectoryInfo.
		if (string.IsNullOrWhiteSpace(dir))
		{
			return new FileInfo[0];
		}
		DirectoryInfo di = new DirectoryInfo(dir);
		return di.GetFiles(pattern);
	}

	public virtual bool Exists(string file)
	{
		return File.Exists(file);
	}

	public virtual void CreateDir(string directory)
	{
		if (!Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
	}
}
