// The host's part of the game: builds the scene the game's scripts expect and runs the stand-in player.
using System;
using System.Text;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// The scene: StartUp with its Canvas, CombatParent and UICamera; NetMessageHandler; HookManager with its hookDlg.
    /// </summary>
    public static void Load()
    {
        GameObject root = new GameObject("StartUp");
        root.SetActive(false);
        StartUp startUp = root.AddComponent<StartUp>();
        startUp.Canvas = Child(root, "Canvas");
        startUp.Canvas.gameObject.AddComponent<Canvas>();
        startUp.CombatParent = Child(root, "CombatParent");
        startUp.UICamera = Child(root, "UICamera").gameObject.AddComponent<Camera>();

        new GameObject("NetMessageHandler").AddComponent<NetMessageHandler>();

        GameObject hook = new GameObject("HookManager");
        hook.SetActive(false);
        HookManager hookManager = hook.AddComponent<HookManager>();
        GameObject hookDlg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("HookDlg", typeof(GameObject)), startUp.Canvas);
        hookDlg.name = "HookDlg";
        hookDlg.SetActive(false);
        hookManager.hookDlg = hookDlg.transform;

        root.SetActive(true);
        hook.SetActive(true);
    }

    static Transform Child(GameObject parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent.transform);
        return t;
    }
}

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        Scene.Load();
        Player.Run(Console.In, Console.Out);
    }
}
