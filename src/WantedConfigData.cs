/*
 * Reads string settings by ID, returning an empty string when one is absent, and can parse them as
 * ints.
 */
using UnityEngine;

public class WantedConfigData : TemplateDict<string, WantedConfigTpl>
{		
	public WantedConfigData() { }
	public override void Init()
	{
		base.Init();
	}

	public string GetConfig(string id)
	{
		if (HasTemplate(id))
		{
			return GetTemplate(id).Value;
		}

		return string.Empty;
	}

    public int GetIntConfig(string id, int defualtValue = 0)
    {
        string strConfig = GetConfig(id);
        // A missing or non-numeric setting yields defualtValue.
        int intConfig = TemplateUtilTools.IntParse(strConfig, defualtValue);
        return intConfig;
    }
}
