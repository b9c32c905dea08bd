/*
 * Holds a uid and token read from a string dictionary. Load sets a missing key to an empty string,
 * and Clean empties both.
 */
using System.Collections.Generic;

public class SDKThirdUserInfo
{
    public string uid;
    public string token;
    public void Load(Dictionary<string, string> param)
    {
        if (!param.TryGetValue("uid", out uid))
        {
            uid = string.Empty;
        }
        if (!param.TryGetValue("token", out token))
        {
            token = string.Empty;
        }
    }

    public void Clean()
    {
        this.uid = string.Empty;
        this.token = string.Empty;
    }
}
