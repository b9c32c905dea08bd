/*
 * Declares two init-and-release contracts: one takes any number of object arguments, the other a
 * VarList, and both report success as a bool.
 */
namespace Galletro.Client.Core.Util
{
    /// <summary>
    /// 初始化并可以释放
    /// </summary>
    public interface IInitObject
    {
        bool Initilize(params object[] data);
        bool Release();
    }


    /// <summary>
    /// 由VarList保存的InitObject
    /// </summary>
    public interface IInitObjectByVarList
    {
        bool Initilize(VarList data);
        bool Release();
    }
}
