/*
 * Looks up a buff template by integer ID through the inherited template dictionary.
 */
using UnityEngine;

public class GVGBuffData : TemplateDict<int, GVGBuffTpl>
{
    public GVGBuffTpl GetMapBuffPositionData(int id)
    {
        GVGBuffTpl data = null;
        data = GetTemplate(id);
        return data;
    }
}
