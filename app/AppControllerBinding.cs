/*
 * Passes a name to a native quit function linked into the app itself, through the `__Internal`
 * import, on iPhone only.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AppControllerBinding
{
    [DllImport("__Internal")]
    private static extern void _quitUnity(string myName);

    public static void quitUnity(string MyNameIN)
    {
        // Any other platform skips the native call and nothing happens.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _quitUnity(MyNameIN);
        }
    }
}
