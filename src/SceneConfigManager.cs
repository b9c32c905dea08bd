/*
 * Looks up a scene's camera configuration by id, returning null when the template table or entry
 * is missing.
 */
using CTask;
public class SceneConfigManager
{
    public static SceneConfig GetCameraInfo(string strID)
    {
        SceneConfigData data = TemplateManager.GetTemplateData<SceneConfigData>();
        if(data != null && data.HasTemplate(strID))
            return data.GetTemplate(strID);
        else
            return null;
    }

}
