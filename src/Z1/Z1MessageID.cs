/*
 * Gives the Z1 request commands enum names whose values come straight from the
 * Z1Connect.Z1Messages constants, so both always agree. SIZEOF_MSG_BASE sits among them but is a
 * byte count, not a command.
 */
namespace Z1
{
    // The request ids that Z1MessageHandler sends, as Z1Connect.Z1Messages names them.
    public enum Z1MessageID
    {
        /// <summary>
        /// The same 3 that Z1StandIn takes from a message's length byte to get its payload length.
        /// </summary>
        SIZEOF_MSG_BASE = 3, // command, length, checksum
        CMD_RESET_DEVICE = Z1Connect.Z1Messages.MSG_ResetDevice,
        CMD_Z1_RESET_EVENT_DATABASE = Z1Connect.Z1Messages.MSG_ResetDatabase,
        CMD_SET_DATE_TIME = Z1Connect.Z1Messages.MSG_UpdateDateTime,
        CMD_GET_PRODUCT_VERSION = Z1Connect.Z1Messages.MSG_GetFirmwareVersion,
        CMD_GET_DATE_TIME = Z1Connect.Z1Messages.MSG_GetDateTime,
        CMD_START_FIRMWARE_UPDATE = Z1Connect.Z1Messages.MSG_FirmwareUpgrade_Start,
        CMD_Z1_FIRMWARE_UPGRADE = Z1Connect.Z1Messages.MSG_FirmwareUpgrade_NextPacket,
        CMD_Z1_FIRMWARE_UPGRADE_COMPLETE = Z1Connect.Z1Messages.MSG_FirmwareUpgrade_Complete
    }
}
