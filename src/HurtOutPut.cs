/*
 * Writes damage lines for game objects to a text file beside the project data folder while logging
 * is switched on. One lazily created instance owns the file stream. Its creation deletes the
 * previous file, and each later line is appended and flushed at once.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class HurtOutPut
{
    private FileStream fs;
    private StreamWriter sw;
    private string path = Application.dataPath + "/../HurtOutPut.txt";
    /// <summary>
    /// False after construction, so InPutHurt writes nothing until a caller sets it.
    /// </summary>
    public bool log;

    static HurtOutPut _instance = null;

    public static HurtOutPut Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HurtOutPut();
            }

            return _instance;
        }
    }

    private HurtOutPut()
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        log = false;
    }

    public void InPutHurt(string hurt,string obj)
    {
        if (!log)
        {
            return;
        }
        if (string.IsNullOrEmpty(obj))
        {
            return;
        }
        if (fs == null)
        {
            // Opened on the first logged line, so the file only exists once logging is on and a
            // line has been attempted.
            fs = new FileStream(path, FileMode.Append);
        }

        if (sw == null)
        {
            sw = new StreamWriter(fs, Encoding.Default);
        }

        string name = string.Empty;
        // Lines are written only for ids that ObjectManager finds. NPCs are named from their
        // config text, and other objects by Name.
        CGameObject t_gameObject = ObjectManager.FindObject(obj);
        if (t_gameObject != null)
        {
            if (t_gameObject is CNpcObject)
            {
                name = TextManager.GetNameString(t_gameObject.mConfig);
            }
            else
            {
                name = t_gameObject.Name;
            }
            
            // Each line is the name, a full-width colon, a tab, then the hurt text.
            sw.WriteLine(UtilTools.StringBuilder(name, "：", "\t", hurt));
            sw.Flush();
        }
    }
}
