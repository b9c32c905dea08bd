/*
 * Loads a key=value text file and reads six fields plus a multi-line serial into an AppBillInfo;
 * Init must run first to fill the static line list.
 */
using System.IO;
using System.Collections.Generic;


public class FillOrderUtils
{
    public struct AppBillInfo
    {
        public string account;
        public string playerName;
        public string serverId;
        public string productId;
        public string orderId;
        public string serial;
    }

    static List<string> mStringList = new List<string>();

    public static bool Init(string filePath)
    {
        mStringList.Clear();
        if (!File.Exists(filePath))
        {
            return false;
        }
       
        string[] StringArray = File.ReadAllLines(filePath);

        // Starts at 1, so the file's first line is skipped.
        for (int i = 1; i < StringArray.Length; i++)
        {
            mStringList.Add(StringArray[i]);
        }
        return true;
    }

    public static AppBillInfo GetAppBillInfo()
    {
        if (mStringList == null || mStringList.Count < 1)
        {
            return new AppBillInfo();
        }
        AppBillInfo info;
        info = new AppBillInfo();
        // Each value is the text between the first and second '=' of its line, so the first six
        // stored lines must each contain '='.
        info.account = mStringList[0].Split('=')[1];
        info.playerName = mStringList[1].Split('=')[1];
        info.serverId = mStringList[2].Split('=')[1];
        info.productId = mStringList[3].Split('=')[1];
        info.orderId = mStringList[4].Split('=')[1];
        info.serial = mStringList[5].Split('=')[1];
        // Later lines are appended to serial with tabs trimmed, then all spaces are removed.
        for (int i = 6; i < mStringList.Count; i++)
        {
            info.serial += mStringList[i].Trim('\t');
        }
        info.serial = info.serial.Replace(" ", string.Empty);        
        return info;
    }
}
