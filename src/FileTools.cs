using System.IO;

/// <summary>
/// 文件操作，路径可以是普通路径，也可以是file://形式的URL（如GameUpdate.assetPath）
/// </summary>
public class FileTools
{
	public static void DeleteDirectory(string path)
	{
		path = ToPath(path);
		if (Directory.Exists(path))
			Directory.Delete(path, true);
	}

	/// <summary>
	/// 写文件，目录不存在时先创建
	/// </summary>
	public static void CreateFileAndDirectory(string path, byte[] bytes)
	{
		path = ToPath(path);
		string dir = Path.GetDirectoryName(path);
		// Skips creating a directory when the path has no directory part, as with a bare file
		// name, so the write goes to the current directory.
		if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			Directory.CreateDirectory(dir);
		File.WriteAllBytes(path, bytes);
	}

	public static bool IsExistFile(string path)
	{
		return File.Exists(ToPath(path));
	}

	/// <summary>
	/// 创建空文件（已存在则清空）
	/// </summary>
	public static void CreateFile(string path)
	{
		// File.Create returns an open stream, and closing it at once releases the file handle.
		File.Create(ToPath(path)).Close();
	}

	public static void CreateFile(string path, byte[] bytes)
	{
		File.WriteAllBytes(ToPath(path), bytes);
	}

	public static void WriteText(string path, string text)
	{
		File.WriteAllText(ToPath(path), text);
	}

	public static void DeleteFile(string path)
	{
		path = ToPath(path);
		if (File.Exists(path))
			File.Delete(path);
	}

	/// <summary>
	/// file:///C:/a → C:/a，file:///data/a 或 file:////data/a → /data/a，其他原样返回
	/// </summary>
	private static string ToPath(string path)
	{
		if (!path.StartsWith("file://"))
			return path;
		path = path.Substring(7).TrimStart('/');
		return path.Length > 1 && path[1] == ':' ? path : "/" + path;
	}
}
