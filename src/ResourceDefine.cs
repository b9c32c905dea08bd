/// <summary>
/// Asset folders, relative to the asset root that ResourceManagerEx loads from (AssetDefine's
/// AssetData folder, or the bundles built from it). A path ends in '/' and the callers add the
/// asset name. LanguagePath follows the language chosen with SetLanguage.
/// </summary>
public static class ResourceDefine
{
    /// <summary>
    /// SetLanguage drops the first three characters of a value's name, so each name needs the LT_
    /// prefix followed by its folder name.
    /// </summary>
    public enum LanguageType
    {
        LT_ChineseS = 0,
    }

    /// <summary>
    /// Stays in step with LanguagePath only when it is changed through SetLanguage.
    /// </summary>
    public static LanguageType Language = LanguageType.LT_ChineseS;

    /// <summary>
    /// These are static, writable fields, so code that reassigns one moves every later load that
    /// uses it.
    /// </summary>
    public static string UIPath = "Prefabs/UI/";
    public static string OtherPath = "Prefabs/Other/";
    public static string LoginStageModel = "Prefabs/LoginStage/";
    public static string RoleModelPath = "Prefabs/MainRole/";
    public static string NPCPath = "Prefabs/NPC/";
    public static string ObjectPath = "Prefabs/Object/";
    public static string MountPrefabPath = "Prefabs/Mount/";
    public static string MarkResPath = "Prefabs/Mark/";
    public static string TaskGamePath = "Textures/TaskGame/";
    public static string UIEffectPath = "Prefabs/Effect/UI/";
    public static string ModelEffectPath = "Prefabs/Effect/Model/";

    public static string AnimationPath = "Animations/";
    /// <summary>
    /// MovieAnimPath and MovieModelsPath are literal strings under Movies/, not built from
    /// MoviesPath, so changing MoviesPath leaves them where they are.
    /// </summary>
    public static string MoviesPath = "Movies/";
    public static string MovieAnimPath = "Movies/Animations/";
    public static string MovieModelsPath = "Movies/Models/";
    public static string FashionMatPath = "Materials/Fashion/";

    public static string TablePath = "Config/Table/";
    public static string XMLPath = "Config/XML/";
    public static string FashionInfoPath = "Config/Fashion/";
    /// <summary>
    /// Built once from TablePath when the class initialises, so reassigning TablePath later does
    /// not move it. It names the asset itself and has no trailing '/'.
    /// </summary>
    public static string QinggongPath = TablePath + "Qinggongs";
    /// <summary>
    /// Starts as the folder of the default language, the same string SetLanguage gives for
    /// LT_ChineseS.
    /// </summary>
    public static string LanguagePath = "Config/Language/ChineseS/";

    public static string IconItemPath = "Textures/Icon/Item/";
    public static string IconEquipPath = "Textures/Icon/Equip/";
    public static string IconFramePath = "Textures/Icon/Frame/";
    public static string IconRoleHeadPath = "Textures/Icon/RoleHead/";
    public static string GuildIconPath = "Textures/Icon/Guild/";
    public static string PetSkillIconPath = "Textures/Icon/PetSkill/";
    public static string MarkIconPath = "Textures/Icon/Mark/";
    public static string UITexPath = "Textures/UI/";
    public static string MapTexPath = "Textures/Map/";
    public static string ChapterPicPath = "Textures/Chapter/";
    public static string FuncNoticePath = "Textures/FuncNotice/";
    public static string SecretItemPath = "Textures/Secret/";
    public static string TaskItemPath = "Textures/TaskItem/";
    public static string NewPath = "Textures/New/";

    /// <summary>Points LanguagePath at the folder of the language's string tables.</summary>
    public static void SetLanguage(LanguageType language)
    {
        Language = language;
        // Example: LT_ChineseS becomes Config/Language/ChineseS/.
        LanguagePath = "Config/Language/" + language.ToString().Substring(3) + "/";
    }
}
