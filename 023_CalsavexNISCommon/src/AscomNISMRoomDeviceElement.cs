/*
 * Shows an NISM room as one of many composite images. Each image combines a call or alarm kind
 * with service, technical-alarm and presence markers. RedrawAction walks a fixed priority chain
 * over the active states on every redraw. When State.alarm is active it hands off to AlarmImage,
 * which runs a similar chain led by HasEmergency. NormalImage is overridden to return the "normal"
 * key and is the last fallback. InitImages registers every key the class asks for, and the images
 * come from the Ascom\NISM\Room folder set by the parameterless constructor.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// HasEmergency, HasAsistence and HasMedicalCall are not declared in this class; they come from
    /// its base chain and decide the call branches below.
    /// </summary>
    [Serializable]
    public class AscomNismRoomDeviceElement : AscomNismLocationDeviceElement, IImages
    {
        #region constructors

        /// <summary>
        /// Only sets where images are looked up. Other setup is left to the base constructor.
        /// </summary>
        public AscomNismRoomDeviceElement() : base()
        {
            ImagePath = "Ascom\\NISM\\Room" + "\\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Chains to this(), so ImagePath and ImageFolder are set before the room object is stored
        /// in appObject.
        /// </summary>
        public AscomNismRoomDeviceElement(AscomNismRoom loc) : this()
        {
            this.appObject = loc;
        }

        #endregion constructors

        /// <summary>
        /// Points the base fallback at this class's own "normal" key. RedrawAction uses it only
        /// when no state and no presence applies.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        {
            get
            {
                return ObtainImage("normal");
            }
        }

        /// <summary>
        /// Registers 42 keys. Nine of them use the two-argument form, which pairs a lookup key with
        /// an explicit .png file name. This lets keys such as "Critical medical alarm" and "Medical
        /// alarm" contain spaces while their files do not. Every key passed to ObtainImage in this
        /// class appears in this list, so renaming a key in one place means renaming it in the
        /// other.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("assistenceCall", "AssistenceCall.png");
            bitmapEntries.Add("AssistenceCallAssistence");
            bitmapEntries.Add("AssistenceCallAssistenceService");
            bitmapEntries.Add("AssistenceCallAssistenceTechnicalAlarm");
            bitmapEntries.Add("AssistenceCallBoth");
            bitmapEntries.Add("AssistenceCallBothService");
            bitmapEntries.Add("AssistenceCallBothTechnicalAlarm");
            bitmapEntries.Add("AssistenceCallPersonnel");
            bitmapEntries.Add("AssistenceCallPersonnelService");
            bitmapEntries.Add("AssistenceCallPersonnelTechnicalAlarm");
            bitmapEntries.Add("AssistenceCallService");
            bitmapEntries.Add("AssistenceCallTechnicalAlarm");
            // The critical entries map their keys onto Critical*.png names that drop the
            // MedicalAlarm part. For example, CriticalMedicalAlarmBoth is stored as
            // CriticalBoth.png.
            bitmapEntries.Add("Critical medical alarm", "Critical.png");
            bitmapEntries.Add("CriticalMedicalAlarmAssistence", "CriticalAssistence.png");
            bitmapEntries.Add("CriticalMedicalAlarmBoth", "CriticalBoth.png");
            bitmapEntries.Add("CriticalMedicalAlarmPersonnel", "CriticalPersonnel.png");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("Medical alarm", "MedicalAlarm.png");
            bitmapEntries.Add("MedicalAlarmAssistence");
            bitmapEntries.Add("MedicalAlarmAssistenceService");
            bitmapEntries.Add("MedicalAlarmAssistenceTechnicalAlarm");
            bitmapEntries.Add("MedicalAlarmBoth");
            bitmapEntries.Add("MedicalAlarmBothService");
            bitmapEntries.Add("MedicalAlarmBothTechnicalAlarm");
            bitmapEntries.Add("MedicalAlarmPersonnel");
            bitmapEntries.Add("MedicalAlarmPersonnelService");
            bitmapEntries.Add("MedicalAlarmPersonnelTechnicalAlarm");
            bitmapEntries.Add("MedicalAlarmService");
            bitmapEntries.Add("MedicalAlarmTechnicalAlarm");
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            // The presence-only images are keyed by state name: assistencePresence maps to
            // NormalAssistence.png and staffPresence to NormalPersonnel.png. NormalBoth, between
            // them, covers both kinds of presence at once.
            bitmapEntries.Add("assistencePresence", "NormalAssistence.png");
            bitmapEntries.Add("NormalBoth");
            bitmapEntries.Add("staffPresence", "NormalPersonnel.png");
            bitmapEntries.Add("NormalServiceAssistence");
            bitmapEntries.Add("NormalServiceBoth");
            bitmapEntries.Add("NormalServicePersonnel");
            bitmapEntries.Add("Service");
            // techAlarm is the plain technical-alarm image, used when nobody is present. It maps
            // to TechnicalAlarm.png.
            bitmapEntries.Add("techAlarm", "TechnicalAlarm.png");
            bitmapEntries.Add("TechnicalAlarmBoth");
            bitmapEntries.Add("TechnicalAlarmAssistence");
            bitmapEntries.Add("TechnicalAlarmPersonnel");
        }

        /// <summary>
        /// Chooses the image for a room whose State.alarm is active. An emergency wins over
        /// everything else. Otherwise an assistance call is checked before a medical call, and with
        /// neither the plain "Medical alarm" image is returned. Within each call kind, service
        /// outranks technical alarm, and a presence check then picks the Both, Assistence or
        /// Personnel variant, or the image with no presence suffix.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage AlarmImage
        {
            get
            {
                // These values are read once, up front. They affect only the assistance and
                // medical-call branches, not the emergency branch.
                var hasService = HasActive(State.service);
                var hasTAlarm = HasActive(State.techAlarm);
                var emg = HasEmergency;
                // Emergency images carry a presence marker but no service or technical-alarm
                // marker. Example: an emergency with only staffPresence gives
                // CriticalMedicalAlarmPersonnel, even when State.service is also active.
                if (emg)
                {
                    // This presence pattern repeats throughout: staff and assistance both present
                    // gives Both, then assistance alone, then staff alone, then the image with no
                    // presence suffix.
                    if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                    {
                        return ObtainImage("CriticalMedicalAlarmBoth");
                    }
                    else
                    {
                        // Example: an emergency with only assistencePresence fails the Both test
                        // and lands here, giving CriticalMedicalAlarmAssistence.
                        if (HasActive(State.assistencePresence))
                        {
                            return ObtainImage("CriticalMedicalAlarmAssistence");
                        }
                        else
                        {
                            // With no presence at all, the emergency falls through to the
                            // "Critical medical alarm" key, which is stored as Critical.png.
                            if (HasActive(State.staffPresence))
                            {
                                return ObtainImage("CriticalMedicalAlarmPersonnel");
                            }
                            else
                            {
                                return ObtainImage("Critical medical alarm");
                            }
                        }
                    }
                }
                else
                {
                    // HasAsistence is tested before HasMedicalCall, so when both hold, the
                    // assistance-call images are shown.
                    if (HasAsistence)
                    {
                        // Service is checked before technical alarm. With both active, the Service
                        // variant is chosen and the technical alarm leaves no mark. Example: no
                        // emergency, an assistance call, service and techAlarm active, and only
                        // assistencePresence gives AssistenceCallAssistenceService.
                        if (hasService)
                        {
                            if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                            {
                                return ObtainImage("AssistenceCallBothService");
                            }
                            else
                            {
                                if (HasActive(State.assistencePresence))
                                {
                                    return ObtainImage("AssistenceCallAssistenceService");
                                }
                                else
                                {
                                    if (HasActive(State.staffPresence))
                                    {
                                        return ObtainImage("AssistenceCallPersonnelService");
                                    }
                                    else
                                    {
                                        return ObtainImage("AssistenceCallService");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached only when service is not active.
                            if (hasTAlarm)
                            {
                                // Example: no emergency, an assistance call, techAlarm without
                                // service, and both kinds of presence gives
                                // AssistenceCallBothTechnicalAlarm.
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    return ObtainImage("AssistenceCallBothTechnicalAlarm");
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        return ObtainImage("AssistenceCallAssistenceTechnicalAlarm");
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            return ObtainImage("AssistenceCallPersonnelTechnicalAlarm");
                                        }
                                        else
                                        {
                                            return ObtainImage("AssistenceCallTechnicalAlarm");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With neither service nor technical alarm, only the presence
                                // suffix varies, ending on the plain "assistenceCall" key
                                // (AssistenceCall.png).
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    return ObtainImage("AssistenceCallBoth");
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        return ObtainImage("AssistenceCallAssistence");
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            return ObtainImage("AssistenceCallPersonnel");
                                        }
                                        else
                                        {
                                            return ObtainImage("assistenceCall");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (HasMedicalCall)
                    {
                        // The medical-call branch mirrors the assistance branch key for key, with
                        // MedicalAlarm in place of AssistenceCall.
                        if (hasService)
                        {
                            // Example: a medical call with service and both kinds of presence
                            // gives MedicalAlarmBothService.
                            if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                            {
                                return ObtainImage("MedicalAlarmBothService");
                            }
                            else
                            {
                                if (HasActive(State.assistencePresence))
                                {
                                    return ObtainImage("MedicalAlarmAssistenceService");
                                }
                                else
                                {
                                    if (HasActive(State.staffPresence))
                                    {
                                        return ObtainImage("MedicalAlarmPersonnelService");
                                    }
                                    else
                                    {
                                        return ObtainImage("MedicalAlarmService");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Technical-alarm variants of the medical call, reached only when
                            // service is not active.
                            if (hasTAlarm)
                            {
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    return ObtainImage("MedicalAlarmBothTechnicalAlarm");
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        return ObtainImage("MedicalAlarmAssistenceTechnicalAlarm");
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            return ObtainImage("MedicalAlarmPersonnelTechnicalAlarm");
                                        }
                                        else
                                        {
                                            return ObtainImage("MedicalAlarmTechnicalAlarm");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A plain medical call ends on "Medical alarm", the same key
                                // returned when no call kind applies at all.
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    return ObtainImage("MedicalAlarmBoth");
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        return ObtainImage("MedicalAlarmAssistence");
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            return ObtainImage("MedicalAlarmPersonnel");
                                        }
                                        else
                                        {
                                            return ObtainImage("Medical alarm");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // State.alarm is active but there is no emergency and no call kind, so the
                        // plain medical-alarm image stands in for the alarm.
                        return ObtainImage("Medical alarm");
                    }
                }
            }
        }

        /// <summary>
        /// Picks and sets the room image on each redraw by walking the states in priority order:
        /// alarm, damage, assistance call, medical call, forced open or technical alarm, service,
        /// then presence alone. Each step is reached only when every earlier one is inactive. Every
        /// path ends in exactly one SetImageSourceAsync call.
        /// </summary>
        protected override void RedrawAction()
        {
            // hasService and hasTAlarm are used only by the call branches. The later
            // technical-alarm and service branches call HasActive again.
            var hasAlarm = HasActive(State.alarm);
            var hasService = HasActive(State.service);
            var hasTAlarm = HasActive(State.techAlarm);

            // With State.alarm active, AlarmImage decides and damage is not checked. With
            // State.alarm inactive, damage outranks any call. Example: damage plus an assistance
            // call, with no service, technical alarm or presence, shows "damage" without the alarm
            // flag but "assistenceCall" with it.
            if (hasAlarm)
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                if (HasActive(State.damage))
                {
                    SetImageSourceAsync(ObtainImage("damage"));
                }
                else
                {
                    // Without State.alarm, HasEmergency is never read. The assistance and medical
                    // branches below request the same keys as AlarmImage's non-emergency branches.
                    // So an active call looks the same whether or not State.alarm is set, as long
                    // as there is no emergency and no damage.
                    if (HasAsistence)
                    {
                        // Service before technical alarm, then the presence pattern. Example:
                        // service with staffPresence and assistencePresence both active gives
                        // AssistenceCallBothService.
                        if (hasService)
                        {
                            if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                            {
                                SetImageSourceAsync(ObtainImage("AssistenceCallBothService"));
                            }
                            else
                            {
                                if (HasActive(State.assistencePresence))
                                {
                                    SetImageSourceAsync(ObtainImage("AssistenceCallAssistenceService"));
                                }
                                else
                                {
                                    if (HasActive(State.staffPresence))
                                    {
                                        SetImageSourceAsync(ObtainImage("AssistenceCallPersonnelService"));
                                    }
                                    else
                                    {
                                        SetImageSourceAsync(ObtainImage("AssistenceCallService"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Technical alarm without service.
                            if (hasTAlarm)
                            {
                                // Example: techAlarm with only staffPresence skips the Both and
                                // assistance tests and reaches
                                // AssistenceCallPersonnelTechnicalAlarm.
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    SetImageSourceAsync(ObtainImage("AssistenceCallBothTechnicalAlarm"));
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        SetImageSourceAsync(ObtainImage("AssistenceCallAssistenceTechnicalAlarm"));
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            SetImageSourceAsync(ObtainImage("AssistenceCallPersonnelTechnicalAlarm"));
                                        }
                                        else
                                        {
                                            SetImageSourceAsync(ObtainImage("AssistenceCallTechnicalAlarm"));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An assistance call alone ends on "assistenceCall" when nobody is
                                // present.
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    SetImageSourceAsync(ObtainImage("AssistenceCallBoth"));
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        SetImageSourceAsync(ObtainImage("AssistenceCallAssistence"));
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            SetImageSourceAsync(ObtainImage("AssistenceCallPersonnel"));
                                        }
                                        else
                                        {
                                            SetImageSourceAsync(ObtainImage("assistenceCall"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (HasMedicalCall)
                    {
                        // Medical call, again with service ranked above technical alarm.
                        if (hasService)
                        {
                            if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                            {
                                SetImageSourceAsync(ObtainImage("MedicalAlarmBothService"));
                            }
                            else
                            {
                                if (HasActive(State.assistencePresence))
                                {
                                    SetImageSourceAsync(ObtainImage("MedicalAlarmAssistenceService"));
                                }
                                else
                                {
                                    if (HasActive(State.staffPresence))
                                    {
                                        SetImageSourceAsync(ObtainImage("MedicalAlarmPersonnelService"));
                                    }
                                    else
                                    {
                                        SetImageSourceAsync(ObtainImage("MedicalAlarmService"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (hasTAlarm)
                            {
                                // Example: a medical call with techAlarm, no service and both
                                // kinds of presence gives MedicalAlarmBothTechnicalAlarm.
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    SetImageSourceAsync(ObtainImage("MedicalAlarmBothTechnicalAlarm"));
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        SetImageSourceAsync(ObtainImage("MedicalAlarmAssistenceTechnicalAlarm"));
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            SetImageSourceAsync(ObtainImage("MedicalAlarmPersonnelTechnicalAlarm"));
                                        }
                                        else
                                        {
                                            SetImageSourceAsync(ObtainImage("MedicalAlarmTechnicalAlarm"));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
                                    // Without service or technical alarm, the medical call varies
                                    // only by presence.
                                    SetImageSourceAsync(ObtainImage("MedicalAlarmBoth"));
                                }
                                else
                                {
                                    if (HasActive(State.assistencePresence))
                                    {
                                        SetImageSourceAsync(ObtainImage("MedicalAlarmAssistence"));
                                    }
                                    else
                                    {
                                        if (HasActive(State.staffPresence))
                                        {
                                            SetImageSourceAsync(ObtainImage("MedicalAlarmPersonnel"));
                                        }
                                        else
                                        {
                                            // Ends on "Medical alarm", the key registered with
                                            // MedicalAlarm.png.
                                            SetImageSourceAsync(ObtainImage("Medical alarm"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (HasActive(State.ForcedOpen) || HasActive(State.techAlarm))
                    {
                        // State.ForcedOpen shares the technical-alarm images. This branch is
                        // checked before service, the reverse of the order inside the call
                        // branches. Example: no call, techAlarm and service both active, and no
                        // presence gives "techAlarm", not "Service".
                        if (HasActive(State.assistencePresence) && HasActive(State.staffPresence))
                        {
                            SetImageSourceAsync(ObtainImage("TechnicalAlarmBoth"));
                        }
                        else
                        {
                            // Example: forced open with only assistencePresence gives
                            // TechnicalAlarmAssistence.
                            if (HasActive(State.assistencePresence))
                            {
                                SetImageSourceAsync(ObtainImage("TechnicalAlarmAssistence"));
                            }
                            else
                            {
                                if (HasActive(State.staffPresence))
                                {
                                    SetImageSourceAsync(ObtainImage("TechnicalAlarmPersonnel"));
                                }
                                else
                                {
                                    SetImageSourceAsync(ObtainImage("techAlarm"));
                                }
                            }
                        }
                    }
                    else if (HasActive(State.service))
                    {
                        // Service with no alarm, damage, call, forced open or technical alarm
                        // shows the NormalService images, or plain "Service" when nobody is
                        // present.
                        if (HasActive(State.assistencePresence) && HasActive(State.staffPresence))
                        {
                            SetImageSourceAsync(ObtainImage("NormalServiceBoth"));
                        }
                        else
                        {
                            // Example: service with only assistencePresence gives
                            // NormalServiceAssistence.
                            if (HasActive(State.assistencePresence))
                            {
                                SetImageSourceAsync(ObtainImage("NormalServiceAssistence"));
                            }
                            else
                            {
                                if (HasActive(State.staffPresence))
                                {
                                    SetImageSourceAsync(ObtainImage("NormalServicePersonnel"));
                                }
                                else
                                {
                                    SetImageSourceAsync(ObtainImage("Service"));
                                }
                            }
                        }
                    }
                    else
                    {
                        // A quiet room shows only presence. Both kinds give NormalBoth, assistance
                        // alone gives the "assistencePresence" key (NormalAssistence.png), and
                        // staff alone gives "staffPresence" (NormalPersonnel.png).
                        if (HasActive(State.assistencePresence) && HasActive(State.staffPresence))
                        {
                            SetImageSourceAsync(ObtainImage("NormalBoth"));
                        }
                        else
                        {
                            if (HasActive(State.assistencePresence))
                            {
                                SetImageSourceAsync(ObtainImage("assistencePresence"));
                            }
                            else
                            {
                                if (HasActive(State.staffPresence))
                                {
                                    SetImageSourceAsync(ObtainImage("staffPresence"));
                                }
                                else
                                {
                                    // No state and no presence is active, so NormalImage is used,
                                    // which this class maps to "normal".
                                    SetImageSourceAsync(NormalImage);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
