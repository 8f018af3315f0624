namespace Z1Connect
{
    /// <summary>
    /// Command codes written into byte 0 of each frame. Being const, each value is copied into
    /// calling assemblies at compile time, so a changed code takes effect there only after they are
    /// rebuilt. No two codes here share a value; keep it so, since this byte alone names the
    /// command.
    /// </summary>
    public class Z1Messages
    {

        /// <summary>
        /// Ack (return custom)
        /// </summary>
        public const byte MSG_Ack = 0x06;
        
        /// <summary>
        /// Nak (return custom)
        /// </summary>
        public const byte MSG_Nak = 0x15;

        /// <summary>
        /// Reset Device (starts programming mode)
        /// </summary>
        public const byte MSG_ResetDevice = 0x01;

        /// <summary>
        /// Halt device
        /// </summary>
        public const byte MSG_HaltDevice = 0x02;

        /// <summary>
        /// Reset faults
        /// </summary>
        public const byte MSG_ResetFaults = 0x03;

        /// <summary>
        /// Reset database (Usage events)
        /// </summary>
        public const byte MSG_ResetDatabase = 0x04;

        /// <summary>
        /// Reset settings (Device parameters, Recipe)
        /// </summary>
        public const byte MSG_ResetSettings = 0x05;

        /// <summary>
        /// Get device status (return custom)
        /// </summary>
        public const byte MSG_GetDeviceStatus = 0x07;

        /// <summary>
        /// Get recipe
        /// </summary>
        public const byte MSG_GetRecipeFromDevice = 0x1f;

        /// <summary>
        /// Update device parameters
        /// </summary>
        public const byte MSG_UpdateDeviceParameters = 0x20;

        /// <summary>
        /// Update recipe
        /// </summary>
        public const byte MSG_UpdateRecipe = 0x21;

        /// <summary>
        /// Update time and date
        /// </summary>
        public const byte MSG_UpdateDateTime = 0x22;

        /// <summary>
        /// Update device ID (Serial number)
        /// </summary>
        public const byte MSG_UpdateDeviceID = 0x23;

        /// <summary>
        /// Clear recipe
        /// </summary>
        public const byte MSG_ClearRecipe = 0x24;

        /// <summary>
        /// Clear all reminders
        /// </summary>
        public const byte MSG_ClearReminders = 0x25;

        /// <summary>
        /// Set pressure to PWM entry
        /// </summary>
        public const byte MSG_SetPressureToPWMEntry = 0x26;

        /// <summary>
        /// Get pressure to PWM entry
        /// </summary>
        public const byte MSG_GetPressureToPWMEntry = 0x27;

        /// <summary>
        /// Get odometers
        /// </summary>
        public const byte MSG_GetOdometers = 0x28;

        /// <summary>
        /// Reset odometer (Device On-Time)
        /// </summary>
        public const byte MSG_ResetOdometer_DeviceOnTime = 0x29;

        /// <summary>
        /// Reset odometer (Motor run time)
        /// </summary>
        public const byte MSG_ResetOdometer_MotorRunTime = 0x2a;
        
        /// <summary>
        /// Get patient ID (Patient number)
        /// </summary>
        public const byte MSG_GetPatientID = 0x2b;

        /// <summary>
        /// Set patient ID (Patient number)
        /// </summary>
        public const byte MSG_SetPatientID = 0x2c;


        /// <summary>
        /// Get physicians ID (Physician number)
        /// </summary>
        public const byte MSG_GetPhysiciansID = 0x2d;

        /// <summary>
        /// Set physicians ID (Physician number)
        /// </summary>
        public const byte MSG_SetPhysiciansID = 0x2e;

        /// <summary>
        /// Get pressure
        /// </summary>
        public const byte MSG_GetPressure = 0x30;

        /// <summary>
        /// Get PCB temperature
        /// </summary>
        public const byte MSG_GetPCBTemp = 0x31;

        /// <summary>
        /// Get motor temperature 
        /// </summary>
        public const byte MSG_GetMotorTemp = 0x32;

        /// <summary>
        /// Get device ID (Serial number)
        /// </summary>
        public const byte MSG_GetDeviceID = 0x33;

        /// <summary>
        /// Get ambient light
        /// </summary>
        public const byte MSG_GetAmbientLight = 0x34;

        /// <summary>
        /// Get motor current
        /// </summary>
        public const byte MSG_GetMotorCurrent = 0x35;

        /// <summary>
        /// Get accelerometer
        /// </summary>
        public const byte MSG_GetAccelerometer = 0x36;

        /// <summary>
        /// Get firmware version
        /// </summary>
        public const byte MSG_GetFirmwareVersion = 0x37;

        /// <summary>
        /// Get SD card
        /// </summary>
        public const byte MSG_GetSDCard = 0x38;

        /// <summary>
        /// Get battery detect
        /// </summary>
        public const byte MSG_GetBatDetect = 0x39;

        /// <summary>
        /// Get motor status latch
        /// </summary>
        public const byte MSG_GetMotorStatusLatch = 0x3a;

        /// <summary>
        /// Get air leak
        /// </summary>
        public const byte MSG_GetAirLeak = 0x3b;
        
        /// <summary>
        /// Get model name
        /// </summary>
        public const byte MSG_GetModelName = 0x3c;

        /// <summary>
        /// Get motor speed in RPM
        /// </summary>
        public const byte MSG_GetMotorSpeed_RPM = 0x3d;

        /// <summary>
        /// Get power-on self test (POST) status
        /// </summary>
        public const byte MSG_GetPOSTStatus = 0x3e;

        /// <summary>
        /// Get date/time
        /// </summary>
        public const byte MSG_GetDateTime = 0x3f;


        /// <summary>
        /// Set back light on
        /// </summary>
        public const byte MSG_SetBackLight_On = 0x50;

        /// <summary>
        /// Get ACC axis data
        /// </summary>
        public const byte MSG_GetACCAxisData = 0x51;

        /// <summary>
        /// Get ADC all
        /// </summary>
        public const byte MSG_GetADC_All = 0x52;

        /// <summary>
        /// Get buttons
        /// </summary>
        public const byte MSG_GetButtons = 0x53;

        /// <summary>
        /// Set LEDs
        /// </summary>
        public const byte MSG_SetLEDs = 0x54;

        /// <summary>
        /// Get sensor calibration value
        /// </summary>
        public const byte MSG_GetSensorCalibValue = 0x55;

        /// <summary>
        /// Set sensor calibration value
        /// </summary>
        public const byte MSG_SetSensorCalibValue = 0x56;

        /// <summary>
        /// Set power enable
        /// </summary>
        public const byte MSG_SetPowerEnable = 0x57;

        /// <summary>
        /// Toggle latch reset
        /// </summary>
        public const byte MSG_ToggleLatchReset = 0x58;

        /// <summary>
        /// Get latch and relay status
        /// </summary>
        public const byte MSG_GetLatchAndRelayStatuse = 0x59;

        /// <summary>
        /// Get latch status and reset vaue
        /// </summary>
        public const byte MSG_GetLatchStatusResetValue = 0x5a;

        /// <summary>
        /// Set latch status test
        /// </summary>
        public const byte MSG_SetLatchStatusTest = 0x5b;

        /// <summary>
        /// Override up arrow button
        /// </summary>
        public const byte MSG_Override_UpArrowButton = 0x81;

        /// <summary>
        /// Codes 0x81 to 0x90 skip 0x8e, which no constant here uses.
        /// </summary>
        public const byte MSG_Override_DownArrowButton = 0x82;

        public const byte MSG_Override_StartStopButton = 0x83;

        public const byte MSG_Override_Pressure = 0x84;

        public const byte MSG_Override_PCBTemp = 0x85;

        public const byte MSG_Override_MotorTemp = 0x86;

        public const byte MSG_Override_AmbientLight = 0x87;

        public const byte MSG_Override_MotorCurrent = 0x88;

        public const byte MSG_Override_Accelerometer = 0x89;

        public const byte MSG_Override_SDCard = 0x8a;

        public const byte MSG_Override_BatDetect = 0x8b;

        public const byte MSG_Override_StatusLatch = 0x8c;

        public const byte MSG_Override_AirLeak = 0x8d;

        public const byte MSG_Override_MotorSpeed_RPM = 0x8f;

        public const byte MSG_Override_POSTStatus = 0x90;
        
        /// <summary>
        /// Z1Device sends EventsUpload_Start as a 9-byte frame carrying date and time.
        /// EventsUpload_Next, EventsDownload_Start and EventsDownload_Done go as 3-byte frames
        /// holding only code, length and checksum.
        /// </summary>
        public const byte MSG_EventsUpload_Start = 0x98;

        public const byte MSG_EventsUpload_Next = 0x99;

        public const byte MSG_EventsDownload_Start = 0x9a;

        /// <summary>
        /// Frame length is the record length plus 3, so a record may hold at most 252 bytes.
        /// </summary>
        public const byte MSG_EventsDownload_Next = 0x9b;

        public const byte MSG_EventsDownload_Done = 0x9c;

        public const byte MSG_FirmwareUpgrade_Start = 0x9d;

        public const byte MSG_FirmwareUpgrade_NextPacket = 0x9e;

        public const byte MSG_FirmwareUpgrade_Complete = 0x9f;

        /// <summary>
        /// Out of numeric order. Z1Device uses this code to ask for the event record count, read
        /// from reply bytes 3 and 4.
        /// </summary>
        public const byte MSG_FirmwareUpgrade_NumberOfRecords = 0xc8;

        public const byte MSG_Charger_GetStateVars = 0xa0;

        public const byte MSG_Override_ACDetect = 0xa1;

        public const byte MSG_Override_CurrrentIn = 0xa2;

        public const byte MSG_Override_ChargerPCBTemp = 0xa3;
        
        public const byte MSG_SetTestThresholds = 0xa4;


        /// <summary>
        /// Apart from 0xc8, no code here lies between 0xa5 and 0xdb. 0xe2 and 0xe3 are also
        /// unassigned.
        /// </summary>
        public const byte MSG_SetPressure = 0xdc;

        public const byte MSG_StartMotor_Controlled = 0xdd;

        public const byte MSG_StopMotor_Controlled = 0xde;

        public const byte MSG_SetPressure_Controlled = 0xdf;

        public const byte MSG_SetMotorPWM = 0xe0;

        public const byte MSG_StopMotorPWM = 0xe1;


        public const byte MSG_StartPCONLogging = 0xe4;

        public const byte MSG_StopPCONLogging = 0xe5;


        public const byte MSG_DBUpload_Start = 0xe6;

        public const byte MSG_DBUpload_Next = 0xe7;


        public const byte MSG_SetArmTime = 0xe8;

        public const byte MSG_SetBurnInCellNumber = 0xe9;

        public const byte MSG_GetBurnInCellNumber = 0xea;

        public const byte MSG_TestSDCard = 0xeb;

        public const byte MSG_TestSDCardResults = 0xec;


        public const byte MSG_SetIgnoreFlag = 0xf0;

        public const byte MSG_GetIgnoreFlag = 0xf1;

        public const byte MSG_PCON_GetDebugVars = 0xf2;

        public const byte MSG_PCON_SetDebugVars = 0xf3;


        public const byte MSG_Ramp_GetStatus = 0xf4;

        public const byte MSG_Erase_FLASH_4KBlock = 0xf5;

        public const byte MSG_Erase_FLASH_DB = 0xf6;

        public const byte MSG_Erase_FLASH_ALL = 0xf7;

        public const byte MSG_Read_RAM = 0xf8;

        public const byte MSG_Read_SRAM = 0xf9;

        public const byte MSG_Read_EEPROM = 0xfa;

        public const byte MSG_Read_FLASH = 0xfb;

        public const byte MSG_Write_RAM = 0xfc;

        public const byte MSG_Write_SRAM = 0xfd;

        public const byte MSG_Write_EEPROM = 0xfe;

        /// <summary>
        /// 0xff is the largest value a byte constant can hold, so codes cannot extend past here.
        /// </summary>
        public const byte MSG_Write_FLASH = 0xff;


    }

}
