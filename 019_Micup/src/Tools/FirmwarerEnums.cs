namespace Tools
{
    // состояния процесса прошивки, о которых сообщает событие Updated
    public enum FirmwarerStatus
    {
        PRINTER_READY,
        PRINTER_MODEL_VERIFIED,
        FIRMWARE_VERIFIED,
        DISPLAY_READY,
        DISPLAY_UPDATED,
        EEPROM_UPDATED,
    }

    // результат прошивки
    public enum FirmwarerCode
    {
        SUCCESS,
        PRINTER_NOT_READY,
        PRINTER_MODEL_CANT_BE_RECEIVED,
        FIRMWARE_FILE_INCORRECT,
        UPLOADING_ERROR,
        FIRMWARE_NOT_VERIFIED,
        DISPLAY_NOT_READY,
        DISPLAY_FILE_INCORRECT,
        DISPLAY_FIRMWARING_ERROR,
        UNKNOWN_ERROR,
    }

    // команды принтеру и дисплею
    public enum FirmWareCommands
    {
        GET_PRINTER_VERSION,
        GET_PRINTER_FIRMWARE_VERSION,
        GET_PRINTER_MACHINE_NAME,
        PRINTER_FIRWARE_UPDATE_STARTED,
        DISPLAY_FIRMWARE_UPDATE_STARTED,
        DISPLAY_FIRMWARING,
    }
}
