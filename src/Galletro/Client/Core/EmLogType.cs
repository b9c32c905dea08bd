/*
 * Log severity levels; each is its own bit (0x1 to 0x20), so several levels can be OR-ed into one
 * mask.
 */
namespace Galletro.Client.Core
{
    public enum EmLogType
    {
        EM_LOG_EXCEPTION = 0x1,
        EM_LOG_ERROR = 0x2,
        EM_LOG_WARNING = 0x4,
        EM_LOG_INFO = 0x8,
        EM_LOG_TRACE = 0x10,
        EM_LOG_DEBUG = 0x20,
    }
}
