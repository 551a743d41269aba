/*
 * Loads the start scene with different data-folder setups and reads the login dialog from
 * Game.Show's text dump, where each line reads as name, component type and quoted text. The tests
 * cover an empty folder, a folder holding test.txt and a saved user name; no server is listening,
 * so every login attempt fails.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    const string Login = "StartUp/Canvas/LobbyUI/LoginDlg/";

    [Fact]
    public void The_login_dialog_opens_on_an_empty_data_folder_and_warns_when_login_fails()
    {
        Game.LoadScene();
        string screen = Game.Show();
        // An empty data folder opens with an empty name field and no server field.
        Assert.Contains("edtMyName InputField \"\"", screen);
        Assert.Contains("btnRandomName Button", screen);
        Assert.DoesNotContain("edtServer", screen);

        Game.Run("click " + Login + "btnRandomName");
        string name = Player.Find(Login + "edtMyName").GetComponent<UnityEngine.UI.InputField>().text;
        // The random name is always one of the lines of name.txt.
        Assert.Contains(name, File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Assets/Resources/Configs/SCShare/name.txt")));

        // Typing with no text clears the field, and login then asks for a name.
        Game.Run("type " + Login + "edtMyName", "click " + Login + "btnLogin");
        Assert.Contains("txtTip Text \"请输入昵称\"", Game.Show());

        // No server is listening, so login fails, the dialog stays, and the name is not saved.
        Game.Run("type " + Login + "edtMyName 张三", "click " + Login + "btnLogin", "wait 1");
        screen = Game.Show();
        Assert.Contains("txtTip Text \"连接服务器失败！\"", screen);
        Assert.Contains("LobbyUI/LoginDlg", screen);
        Assert.Equal("", PlayerPrefs.GetString("username"));

        // After the wait the failure tip is gone.
        Game.Run("wait 150");
        Assert.DoesNotContain("txtTip", Game.Show());
    }

    [Fact]
    public void Test_mode_shows_the_server_port_and_token_fields()
    {
        // An empty test.txt in the data folder turns on test mode, which shows the server, port
        // and token fields.
        Game.LoadScene(data => File.WriteAllText(Path.Combine(data, "test.txt"), ""));
        string screen = Game.Show();
        Assert.Contains("edtServer InputField \"127.0.0.1\"", screen);
        Assert.Contains("edtPort InputField \"12345\"", screen);
        Assert.Contains("edtMyToken InputField", screen);
        Assert.Contains("tgUseMachineID Toggle off", screen);
    }

    [Fact]
    public void A_saved_name_logs_in_by_itself_and_without_a_server_comes_back_to_the_login_dialog()
    {
        // A saved name locks the field, hides the random-name button and starts login on its own,
        // which fails here.
        Game.LoadScene(data => PlayerPrefs.SetString("username", "老王"));
        string screen = Game.Show();
        Assert.Contains("edtMyName InputField \"老王\" (locked)", screen);
        Assert.DoesNotContain("btnRandomName", screen);
        Assert.Contains("txtTip Text \"连接服务器失败！\"", screen);
    }
}
