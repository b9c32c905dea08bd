/*
 * Two logic kinds: login as 0 and game as 1.
 */
namespace Galletro.Client.Logic
{
    public enum EmLogicType
    {
        EM_LOGIC_TYPE_LOGIN = 0,
        EM_LOGIC_TYPE_GAME = 1,
    }
}
