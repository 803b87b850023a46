/*
 * Extracts a zip with SharpZipLib's FastZip, setting a password only when one is given and mapping
 * overwrite to Always or Never.
 */
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// zip解压
/// </summary>
public class ZipHelper
{
	/// <summary>
	/// 解压zipFile到targetDir，保留目录结构；password为空表示没有密码；overwrite为false时已有的文件不覆盖
	/// </summary>
	public static void UnZip(string zipFile, string targetDir, string password, bool overwrite)
	{
		FastZip zip = new FastZip();
		if (!string.IsNullOrEmpty(password))
			zip.Password = password;
		zip.ExtractZip(zipFile, targetDir, overwrite ? FastZip.Overwrite.Always : FastZip.Overwrite.Never, null, null, null, false);
	}
}
