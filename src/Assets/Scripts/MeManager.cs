/*
 * Global exposes one static MeManager created by a static field initializer. That manager stores
 * the player's Role and a handle, and its Init and Update do nothing.
 */
using UnityEngine;

public class Global
{
    public static MeManager MeManager = new MeManager();

    public static MeManager MainMeManager { get { return Global.MeManager; } }
}

public class MeManager 
{
    public Role Player;
    public int PlayerHandle = 0;

    public Role MainPlayer { get { return Player; } }

    public void Init()
    {
    }

    public void Update()
    {
    }
}
