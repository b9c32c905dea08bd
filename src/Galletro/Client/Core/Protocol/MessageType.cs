/*
 * Holds the server-to-client message ids as int constants, so that they can be used as arguments
 * of the ServerMessage attributes, which only take compile-time values. GlobalServerMsg takes its
 * values from seven of these constants, so changing one of those ids also changes the
 * GlobalServerMsg member built on it. No two constants here share a value, so one frame id maps to
 * at most one name.
 */
namespace Galletro.Client.Core.Protocol
{
    /// <summary>
    /// Server -> client message ids (the first byte of a frame), used in [ServerMessage] attributes.
    /// Fixed by the client code: 1-3, 6 (MessageDefineServer.cs), 66, 68, 72-74, 78, and the
    /// compressed aliases of NetDataProcesser (4, 9, 10, 13, 17, 24, 30, 33, 45, 47, 56 are real ids;
    /// 39-42, 44, 46, 48, 57, 69-71, 75-77 and 80 are taken by the aliases and not used here).
    /// </summary>
    public static class MessageType
    {
        public const int SM_LOGIN_SUCCEED = 4;
        public const int SM_WORLD_INFO = 5;
        public const int SM_QUEUE = 7;
        public const int SM_TERMINATE = 8;
        public const int SM_PROPERTY_TABLE = 9;
        public const int SM_RECORD_TABLE = 10;
        public const int SM_ENTRY_SCENE = 11;
        public const int SM_EXIT_SCENE = 12;
        public const int SM_ADD_OBJECT = 13;
        public const int SM_REMOVE_OBJECT = 14;
        public const int SM_SCENE_PROPERTY = 15;
        /// <summary>
        /// SM_MOVEMENT through SM_MOVING_CONTINUE (16 to 19) are the ids that GlobalServerMsg
        /// renames as SERVER_LOCATION, SERVER_OBJECT_PROPERTY, SERVER_MOVING and SERVER_ALL_DEST.
        /// </summary>
        public const int SM_MOVEMENT = 16;
        public const int SM_OBJECT_PROPERTY = 17;
        public const int SM_MOVING = 18;
        public const int SM_MOVING_CONTINUE = 19;
        public const int SM_SPEECH = 20;
        public const int SM_SYSTEM_INFO = 21;
        public const int SM_MENU = 22;
        public const int SM_MENU_CLEAR = 23;
        /// <summary>
        /// Ids 24 to 26 are also the three record ids that GlobalServerMsg renames (add row, delete
        /// row, grid); SM_RECORD_CLEAR has no alias there.
        /// </summary>
        public const int SM_RECORD_ADDROW = 24;
        public const int SM_RECORD_DELROW = 25;
        public const int SM_RECORD_GRID = 26;
        public const int SM_RECORD_CLEAR = 27;
        public const int SM_WARNING = 28;
        public const int SM_GMCC = 29;
        public const int SM_CREATE_VIEW = 30;
        public const int SM_DEL_VIEW = 31;
        public const int SM_VIEW_PROPERTY = 32;
        public const int SM_VIEW_ADD_OBJECT = 33;
        public const int SM_VIEW_REMOVE_OBJECT = 34;
        public const int SM_VIEW_OBJECT_CHG_POS = 35;
        public const int SM_LINKTO = 36;
        public const int SM_UNLINK = 37;
        public const int SM_LINMOVE = 38;
        public const int SM_MULTI_REMOVE_OBJECT = 43;
        public const int SM_MULTI_PROPERTY = 45;
        public const int SM_MULTI_ADD_OBJECT = 47;
        public const int MSG_CHARGE_VALID = 49;
        public const int SM_CUSTOMMSG = 56;
    }
}
