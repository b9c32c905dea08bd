/*
 * Keeps a static list of banned substrings loaded from the "filter" text asset and checks or masks
 * text against it. Init must complete before the checks see any words, and it appends to the list
 * without clearing it.
 */
using System;
using System.Collections.Generic;

public class FilterManager
{
    private static List<string> mFilterWords = new List<string>();

    public static void Init(Action completeCallback)
    {
        ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.LanguagePath, "filter"), (object[] args) =>
        {
            // Only the keys of the loaded entries are used as words.
            TemplateDict<string, TxtTemplate> loadTemplateData = args[0] as TemplateDict<string, TxtTemplate>;
            for (int i = 0; i < loadTemplateData.data.Length; i++)
            {
                TxtTemplate temp = loadTemplateData.data[i];
                mFilterWords.Add(temp.Key);
            }
            DestroyUtils.AssetDestroyImmediately(args);
            DestroyUtils.AssetDestroy(loadTemplateData);
            if (completeCallback != null)
            {
                completeCallback();
            }
        }, LoadedWeight.Low, TYPERES.ETE_ACTION);
    }

    static private void ParseWords(string strContent)
    {
        mFilterWords.Clear();
        string[] strWords = strContent.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < strWords.Length; i++)
        {
            mFilterWords.Add(strWords[i]);
        }
    }

    /// <summary>
    /// 是否包含非法的字符
    /// </summary>
    public static bool IsContainFilterWords(string strWord)
    {
        // A null string counts as containing a banned word.
        if (strWord == null)
        {
            return true;
        }

        for (int i = 0, icount = mFilterWords.Count; i < icount; i++)
        {
            // This is a plain ordinal, case-sensitive substring match, so a word inside a longer
            // word also matches.
            if (strWord.Contains(mFilterWords[i]))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 过滤
    /// </summary>
    public static bool FilterWords(ref string strWord)
    {
        bool bFilterState = false;
        for (int i = 0, icount = mFilterWords.Count; i < icount; i++)
        {
            if (strWord.Contains(mFilterWords[i]))
            {
                // Each hit is masked with as many '*' as the word has characters: with the word
                // "ab", "xaby" becomes "x**y". Later words are matched against the already masked
                // text.
                string strReplace = new string('*', mFilterWords[i].Length);
                strWord = strWord.Replace(mFilterWords[i], strReplace);
                bFilterState = true;
            }
        }
        return bFilterState;
    }


}
