/// <summary>The engine layers the game puts objects on, and their culling masks.</summary>
public static class GameLayer
{
    public const int Layer_Default = 0;
    public const int Layer_UI = 5;
    public const int Layer_Player = 8;
    public const int Layer_Monster = 9;
    public const int Layer_NPC = 10;
    public const int Layer_Effect = 11;
    public const int Layer_UIModel = 12;
    public const int Layer_UIEffect = 13;
    public const int Layer_Dialogue = 14;
    public const int Layer_Invisible = 15;
    public const int Layer_Worship = 16;
    public const int Layer_AmbienceSphere = 17;
    public const int Layer_OutUI = 18;

    /// <summary>
    /// Each mask is the bit at its layer index, e.g. Mask_Player = 1 &lt;&lt; 8 = 256 and Mask_NPC
    /// = 1 &lt;&lt; 10 = 1024.
    /// </summary>
    public const int Mask_Nothing = 0;
    public const int Mask_Player = 1 << Layer_Player;
    public const int Mask_Monster = 1 << Layer_Monster;
    public const int Mask_NPC = 1 << Layer_NPC;
    public const int Mask_Effect = 1 << Layer_Effect;
    public const int Mask_UIModel = 1 << Layer_UIModel;
    public const int Mask_AmbienceSphere = 1 << Layer_AmbienceSphere;

    /// <summary>Mask of the named layers (the names after "Layer_", e.g. "Player", "NPC").</summary>
    public static int GetCombineMask(params string[] layerNames)
    {
        // Names are matched case-sensitively. Unknown names add no bit, and neither do Invisible
        // and OutUI, which have no case below. A null array gives 0.
        int mask = 0;
        if (layerNames == null)
            return mask;
        // OR-ing makes order and repeats irrelevant: ("Player", "NPC", "Player") gives 256 | 1024
        // = 1280.
        foreach (string name in layerNames)
        {
            switch (name)
            {
                case "Default": mask |= 1 << Layer_Default; break;
                case "UI": mask |= 1 << Layer_UI; break;
                case "Player": mask |= Mask_Player; break;
                case "Monster": mask |= Mask_Monster; break;
                case "NPC": mask |= Mask_NPC; break;
                case "Effect": mask |= Mask_Effect; break;
                case "UIModel": mask |= Mask_UIModel; break;
                case "UIEffect": mask |= 1 << Layer_UIEffect; break;
                case "Dialogue": mask |= 1 << Layer_Dialogue; break;
                case "Worship": mask |= 1 << Layer_Worship; break;
                case "AmbienceSphere": mask |= Mask_AmbienceSphere; break;
            }
        }
        return mask;
    }

    /// <summary>A camera mask that also shows the effects drawn over a panel.</summary>
    public static int GetOverPanelMask(int cullingMask)
    {
        // Adds bit 11 (2048) to the given mask; a mask that already has it comes back unchanged.
        return cullingMask | Mask_Effect;
    }
}
