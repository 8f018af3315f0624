/*
 * Enumerations for logged record types, actions, button states and button identities. Most values
 * come from counting up from the previous member, so inserting or reordering members changes the
 * number of every later member.
 */
namespace Z1_DatabaseHandler
{
    /// <summary>
    /// DATALOG through STAT_USAGE_NONBREATH run from 0 to 35 without gaps. STP_ACTION sits apart at
    /// 100, so new sequential types appended after STAT_USAGE_NONBREATH reach it only at the
    /// sixty-fifth addition.
    /// </summary>
    public enum Z1_DatabaseRecordTypes
    {
        DATALOG = 0,
        HEADER,
        DEVICE_RESET,                       // 2
        PATIENT_ID,                         // 3
        PHYSICIAN_ID,                       // 4
        DEVICE_ID,                          // 5
        NEW_CONFIG_PARAMETERS,              // 6
        NEW_RECIPE,                         // 7
        OVERRIDE_RECIPE,                    // 8
        BUTTON_ACTIVITY,                    // 9
        START_TREATMENT,                    // 10
        STOP_TREATMENT,                     // 11
        DEVICE_PAUSED,                      // 12
        DEVICE_UNPAUSED,                    // 13
        ROLL_RIGHT,                         // 14
        ROLL_LEFT,                          // 15
        ROLL_BACK,                          // 16
        AIRLEAK_START,                      // 17
        AIRLEAK_STOP,                       // 18
        EXHALE,                             // 19
        INHALE,                             // 20
        ODOMETERS,                          // 21
        STAT_PRESSURE,                      // 22
        STAT_PCBTEMP,                       // 23
        STAT_BLOWERTEMP,                    // 24
        STAT_MOTORCURRENT,                  // 25
        STAT_VOLTAGE,                       // 26
        STAT_RPM,                           // 27
        STAT_BPM,                           // 28
        APNEA,                              // 29
        HYPOPNEA,                           // 30
        DATETIME_STAMP,                      // 31
        STAT_AHI,                            // 32
        APNEA_HYPOPNEA,                          // 33
        STAT_USAGE_BREATH,                  // 34
        STAT_USAGE_NONBREATH,               // 35
        
        STP_ACTION = 100,
    };

    /// <summary>
    /// The values start at 1, so zero matches no action.
    /// </summary>
    public enum STP_Actions
    {
        STP_BUTTONPRESSED = 1,
        STP_MessageSent = 2,
        STP_MessageReceived = 3,
    };
    
    /// <summary>
    /// Negative values mark unknown and error readings and zero is unpressed. The press kinds
    /// follow as 1 through 5, from BTN_PRESSED to BTN_SIMULTANEOUSPRESS.
    /// </summary>
    public enum BUTTON_STATES
    {
        BTN_UNKNOWN = -2,
        BTN_ERROR = -1,
        BTN_UNPRESSED = 0,
        BTN_PRESSED,
        BTN_NEWPRESS,
        BTN_SHORTPRESS,
        BTN_LONGPRESS,
        BTN_SIMULTANEOUSPRESS
    };

    /// <summary>
    /// The buttons are numbered from 1: BTN_STARTSTOP is 2, BTN_DOWN_ARROW is 3 and
    /// BTN_UpDownSimultaneous is 4, so zero names no button.
    /// </summary>
    public enum Z1_BUTTONS
    {
        BTN_UP_ARROW = 1,
        BTN_STARTSTOP,
        BTN_DOWN_ARROW,
        BTN_UpDownSimultaneous
    };
}
