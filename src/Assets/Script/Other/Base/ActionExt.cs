/*
 * Runs an action only when it is non-null, silently swallowing any exception it throws so the
 * caller continues.
 */
using System;
namespace Base.Network
{
	
	public static class ActionExt
    {
        public static void SafeInvoke(this Action action)
        {
            if (action == null)
            {
                return;
            }

            try
            {
                action();
            }
            catch (Exception)
            {
            }
        }
    }
}
