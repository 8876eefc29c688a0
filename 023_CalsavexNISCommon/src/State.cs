/*
 * Serializable states of devices and elements, shared across integrations. Members from connected
 * to unknown take positions 0 to 97. license, ValarmStarted and Prelarm are XmlIgnore aliases, and
 * values from 98 on are set explicitly.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public enum State
    {
        /// <summary>
        /// connected is 0, so an unset State reads as connected, not as None.
        /// </summary>
        connected,//basics
        authenticated,
        motion,//general
        on,
        sabotage,
        alarm,
        open,
        bypass,
        notReady,
        armed,    //part arm
        exitDelay,
        entryDelay,
        damage,    //libra => KtoZablokowal
        test,
        techAlarm,
        recording,    //novtr
        closed,
        openToLong,
        locked,    //saik
        alarmProgram,
        readerEnabled,    //rcp
        monitored,
        damageUnmask,
        violation,
        accessGranted,
        accessDenied,    //acs
        openByExitButton,
        masked,
        deviceDamage,
        replace,
        deviceOn,    //zelio
        preAlarmSmoke,
        preAlarmTemp,     //nidb
        service,    //antintrusion
        resistance,    //antintrusion
        isolate,    //antintrusion
        inhibit,    //antintrusion
        soak,    //antintrusion
        offline,    //antintrusion
        partSetA,    //antintrusion
        partSetB,    //antintrusion
        dcsub,    //antintrusion
        Blocked,    //antintrusion
        Unblocked,    //antintrusion
        minimum,    //antintrusion
        low,    //antintrusion
        medium,    //antintrusion
        high,   //antintrusion
        maximum,   //antintrusion
        notOn,    //alstec core
        noLicense,    //alstec core
        quickExit,    //acs
        busy,    //VoIP
        activeCall, //VoIP
        initializing,    // niph
        emergency_open,
        emergency_close,
        restart,    //siemens spc controller
        synchronized,
        synchBlocked,
        transmitionError,
        voltage,
        undervoltage,
        overvoltage,
        wrongSerialNumber,    //MPDU
        wind,       //Ethernet fiber module
        fleError,   //Ethernet fiber module
        flmError,   //Ethernet fiber module
        tamper,   //Ethernet fiber module
        ForcedOpen,
        staffPresence,
        assistencePresence,
        assistenceCall,
        medicalCall,
        generalAbsent,
        doNotDisturb,
        absent,
        onMeeting,
        inStorageRack,
        present,
        preAlarm,//EMS Sensenet °C
        deviceChangeState,//DS Sc Quatro
        monitOnlyAlarm,
        monitOnlyViolation,
        maxOnlyAlarmThreshold,
        alternativeAlarmThreshold,
        differentialAlarm,
        differentialPreAlarm,
        maxAlarm,
        maxPrealarm,
        minimumAlarmThreshold,
        lowAlarmThreshold,
        mediumAlarmThreshold,
        highAlarmThreshold,
        maximumAlarmThreshold,
        notConfigured,
        normal,
        /// <summary>
        /// unknown is 97, just below the explicit Activated 98. A member inserted anywhere above
        /// would push unknown to 98, making it equal Activated, and would shift every later
        /// positional member.
        /// </summary>
        unknown,
        /// <summary>
        /// The aliases share values with their targets: license is noLicense 50, ValarmStarted is
        /// alarm 5, and Prelarm is preAlarm 80. ToString on those values may return either name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] license = noLicense,
        [System.Xml.Serialization.XmlIgnore] ValarmStarted = alarm,
        [System.Xml.Serialization.XmlIgnore] Prelarm = preAlarm,
        /// <summary>
        /// Values 98 to 110 are set explicitly, so they keep their numbers when positional members
        /// change.
        /// </summary>
        Activated = 98,
        ActiveOpen = 99,
        B_ClosedInput = 100,
        CCTVCentralInState = 101,
        Choice = 102,
        /// <summary>
        /// None is 103, so a check for no state must compare with None, not with 0.
        /// </summary>
        None = 103,
        PolonCentralGeneralAlarm = 104,
        PolonCentralInState = 105,
        V_Connect_Controller = 106,
        V_Connect_InternetConnection = 107,
        V_Disconnect_Controller = 108,
        V_Disconnect_InternetConnection = 109,
        unsetInt = 110
    }
}
