/*
 * Looks up a building placement template by integer ID through the inherited template dictionary.
 */
using UnityEngine;

public class GVGBuildingData : TemplateDict<int, GVGBuildingTpl>
{
    public GVGBuildingTpl GetMapBuildingPositionData(int id)
    {
        GVGBuildingTpl data = null;
        data = GetTemplate(id);
        return data;
    }
}
