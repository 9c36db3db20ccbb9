using UnityEngine;

/// <summary>
/// Message box for fatal errors. There is no native window here, so the message goes to the log.
/// </summary>
public static class Win32MessageBox
{
    public enum Flags : uint
    {
        MB_OK = 0x00000000,
    }

    public static void ShowMessage(string text, string caption, Flags flags)
    {
        Debug.Log(caption + "\n" + text);
    }
}
