/*
 * Reads the server address and port from a JSON file, keeping the built-in defaults only when that
 * file does not exist.
 */
using System.Text;
using Newtonsoft.Json.Linq;

/// <summary>
/// 全局设置：Configs/SCShare/global_const.json
/// </summary>
public static class GlobalConst
{
    public static string IP = "127.0.0.1";
    public static int Port = 12345;

    public static void Load()
    {
        byte[] bytes = ResourceMgr.Instance.ReadBytes("Configs/SCShare/global_const.json");
        if (bytes == null)
        {
            return;
        }
        JObject jo = JObject.Parse(Encoding.UTF8.GetString(bytes));
        IP = jo.Value<string>("IP");
        Port = jo.Value<int>("Port");
    }
}
