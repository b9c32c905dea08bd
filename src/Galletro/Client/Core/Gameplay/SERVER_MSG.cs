/*
 * Names the game world's server message ids for the gameplay code. Most values are taken directly
 * from the protocol's MessageType constants, so they follow that numbering; the last six are fixed
 * numbers written here.
 */
namespace Galletro.Client.Core.Gameplay
{
    using Galletro.Client.Core.Protocol;

    /// <summary>
    /// Server messages of the game world; each value is the id in the message's [ServerMessage]
    /// attribute.
    /// </summary>
    public enum SERVER_MSG
    {
        /// <summary>
        /// Because each member is defined by a MessageType constant, renumbering a protocol message
        /// renumbers its member here as well, and casting a member to int gives the same id as the
        /// one in the message's [ServerMessage] attribute.
        /// </summary>
        SERVER_MSG_PROP_TABLE = MessageType.SM_PROPERTY_TABLE,
        SERVER_MSG_RECORD_TABLE = MessageType.SM_RECORD_TABLE,
        SERVER_MSG_ENTRY_SCENE = MessageType.SM_ENTRY_SCENE,
        SERVER_MSG_EXIT_SCENE = MessageType.SM_EXIT_SCENE,
        SERVER_MSG_ADD_OBJECT = MessageType.SM_ADD_OBJECT,
        SERVER_MSG_REMOVE_OBJECT = MessageType.SM_REMOVE_OBJECT,
        SERVER_MSG_SCENE_PROPERTY = MessageType.SM_SCENE_PROPERTY,
        SERVER_MSG_OBJECT_PROPERTY = MessageType.SM_OBJECT_PROPERTY,
        SERVER_MSG_RECORD_ADD_ROW = MessageType.SM_RECORD_ADDROW,
        SERVER_MSG_RECORD_DEL_ROW = MessageType.SM_RECORD_DELROW,
        SERVER_MSG_RECORD_GRID = MessageType.SM_RECORD_GRID,
        SERVER_MSG_RECORD_CLEAR = MessageType.SM_RECORD_CLEAR,
        SERVER_MSG_CREATE_VIEW = MessageType.SM_CREATE_VIEW,
        SERVER_MSG_DELETE_VIEW = MessageType.SM_DEL_VIEW,
        SERVER_MSG_VIEW_PROPERTY = MessageType.SM_VIEW_PROPERTY,
        SERVER_MSG_VIEW_ADD_OBJECT = MessageType.SM_VIEW_ADD_OBJECT,
        SERVER_MSG_VIEW_REMOVE_OBJECT = MessageType.SM_VIEW_REMOVE_OBJECT,
        SERVER_MSG_SPEECH = MessageType.SM_SPEECH,
        SERVER_MSG_SYSTEM_INFO = MessageType.SM_SYSTEM_INFO,
        SERVER_MSG_MENU = MessageType.SM_MENU,
        SERVER_MSG_CLEAR_MENU = MessageType.SM_MENU_CLEAR,
        SERVER_MSG_CUSTOM = MessageType.SM_CUSTOMMSG,
        SERVER_MSG_LOCATION = MessageType.SM_MOVEMENT,
        SERVER_MSG_MOVING = MessageType.SM_MOVING,
        SERVER_MSG_MUTIL_MOVING = MessageType.SM_MOVING_CONTINUE,
        SERVER_MSG_WARNING = MessageType.SM_WARNING,
        SERVER_MSG_GMCC = MessageType.SM_GMCC,
        SERVER_MSG_LINKTO = MessageType.SM_LINKTO,
        SERVER_MSG_UNLINK = MessageType.SM_UNLINK,
        SERVER_MSG_LINKMOVE = MessageType.SM_LINMOVE,
        SERVER_MSG_VIEW_OBJ_CHANGE_POS = MessageType.SM_VIEW_OBJECT_CHG_POS,
        SERVER_MSG_MUTIL_OBJECT_PROP = MessageType.SM_MULTI_PROPERTY,
        SERVER_MSG_MUTIL_OBJECT_ADD = MessageType.SM_MULTI_ADD_OBJECT,
        SERVER_MSG_MUTIL_OBJECT_REMOVE = MessageType.SM_MULTI_REMOVE_OBJECT,
        SERVER_MSG_CHARGE_VALIDSTRING = MessageType.MSG_CHARGE_VALID,
        /// <summary>
        /// From here on the ids are plain numbers that follow no MessageType constant, so each must
        /// be kept equal to the id the server sends by hand.
        /// </summary>
        SERVER_MSG_MSG_VERSION = 66,
        /// <summary>
        /// 68 is the reply to the tracert request, msg 26, that the heartbeat requester sends for
        /// ping type 2.
        /// </summary>
        SERVER_MSG_TRACE_RT = 68,
        SERVER_MSG_LOCATION_GRID = 72,
        SERVER_MSG_GRID_MOVING = 73,
        SERVER_MSG_MUTIL_GRID_MOVING = 74,
        SERVER_MSG_VOICE_KEY = 78,
    }
}
