/*
 * Reads files under Assets/Resources next to the application's base directory, returning null for
 * a file that does not exist.
 */
using System;
using System.IO;

/// <summary>
/// 资源读取：游戏目录下的 Assets/Resources
/// </summary>
public class ResourceMgr
{
    public static ResourceMgr Instance = new ResourceMgr();

    private string rootPath = string.Empty;

    public void InitApk()
    {
        rootPath = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
    }

    /// <summary>
    /// 读取资源文件，不存在时返回 null
    /// </summary>
    public byte[] ReadBytes(string path)
    {
        // The root is set on the first read if InitApk was not called before.
        if (string.IsNullOrEmpty(rootPath))
        {
            InitApk();
        }
        string file = Path.Combine(rootPath, path);
        if (!File.Exists(file))
        {
            return null;
        }
        return File.ReadAllBytes(file);
    }
}
