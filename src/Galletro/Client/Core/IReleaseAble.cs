namespace Galletro.Client.Core
{
    /// <summary>
    /// 可以释放接口
    /// </summary>
    public interface IReleaseAble
    {
        /// <summary>
        /// Explicit release hook for objects whose resources are freed by call.
        /// </summary>
        void Release();
    }
}
