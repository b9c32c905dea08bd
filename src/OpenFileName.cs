/*
 * Marshalled as the Windows OPENFILENAME structure, with the fields in native order. Being a
 * class, it passes by reference as the pointer the API takes, and structSize is filled from its
 * own marshalled size.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>The Windows OPENFILENAME structure for WindowDll.GetOpenFileName (native field order).</summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenFileName
{
    public int structSize = Marshal.SizeOf(typeof(OpenFileName));
    public IntPtr dlgOwner = IntPtr.Zero;
    public IntPtr instance = IntPtr.Zero;
    public string filter;
    public string customFilter;
    public int maxCustFilter;
    public int filterIndex;
    public string file;
    /// <summary>
    /// Length in characters of the buffer in file, which holds the chosen path on return.
    /// </summary>
    public int maxFile;
    public string fileTitle;
    public int maxFileTitle;
    public string initialDir;
    public string title;
    public int flags;
    public short fileOffset;
    public short fileExtension;
    public string defExt;
    public IntPtr custData = IntPtr.Zero;
    public IntPtr hook = IntPtr.Zero;
    public string templateName;
    public IntPtr reservedPtr = IntPtr.Zero;
    public int reservedInt;
    public int flagsEx;
}
