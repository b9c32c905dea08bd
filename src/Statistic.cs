using System.Collections.Generic;

/// <summary>Counters kept while debugging memory (see LoadScene); Clear starts them again.</summary>
public static class Statistic
{
    public static readonly Dictionary<string, int> counters = new Dictionary<string, int>();

    public static void Clear()
    {
        counters.Clear();
    }
}
