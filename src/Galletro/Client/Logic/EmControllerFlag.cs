/*
 * UI control flags, one bit each (1, 2, 4, 8), so show or hide can combine with enable or disable.
 */
namespace Galletro.Client.Logic
{
    public enum EmControllerFlag
    {
        EM_UI_SHOW = 1,
        EM_UI_HIDE = 2,
        EM_UI_ENABLE = 4,
        EM_UI_DISABLE = 8,
    }
}
