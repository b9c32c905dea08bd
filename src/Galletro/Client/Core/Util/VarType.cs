/*
 * Value kinds in a byte enum, returned by the property and table column type queries; VT_COUNT
 * (11) sits one past VT_DATA.
 */
namespace Galletro.Client.Core.Util
{
    public enum VarType : byte
    {
        VT_NONE     = 0,
        VT_BOOL     = 1,
        VT_INT32    = 2,
        VT_INT64    = 3,
        VT_F32      = 4,
        VT_F64      = 5,
        VT_STRING   = 6,
        VT_WIDESTR  = 7,
        VT_OBJECT   = 8,     // ObjectID
        VT_POINTER  = 9,
        VT_DATA     = 10,    //staff
        VT_COUNT    = 11,
    };
}
