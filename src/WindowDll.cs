/*
 * Exposes the Windows Comdlg32 GetOpenFileName dialog to managed code through P/Invoke, with a
 * thin wrapper that passes the same argument through.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class WindowDll
{
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    // Simple Wrapper for GetOpenFileName
    public static bool GetOpenFileName1([In, Out] OpenFileName ofn)
    {
        return GetOpenFileName(ofn);
    }
}
