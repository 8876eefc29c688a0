/*
 * Shows an NISM toilet with the same composite image scheme as a room: call kind, service or
 * technical alarm, and staff or assistance presence. The images are looked up under the
 * Ascom\NISM\Toilet folder. On each redraw, RedrawAction tests the states from most to least
 * urgent. While State.alarm is active it uses AlarmImage, whose first test is HasEmergency.
 * InitImages must hold every key that either member asks ObtainImage for. The overridden
 * NormalImage supplies the "normal" key when nothing else applies.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// HasEmergency, HasAsistence and HasMedicalCall are inherited rather than declared here, and
    /// they steer the call branches of both AlarmImage and RedrawAction.
    /// </summary>
    [Serializable]
    public class AscomNISMToiletDeviceElement : AscomNismLocationDeviceElement, IImages
    {
        #region constructors

        /// <summary>
        /// Sets only the lookup path and folder. The base constructor runs first.
        /// </summary>
        public AscomNISMToiletDeviceElement() : base()
        {
            ImagePath = "Ascom\\NISM\\Toilet" + "\\";
            ImageFolder = "Default";
        }

        /// <summary>
        /// Delegates to the parameterless constructor, so the image location is set before the
        /// toilet is assigned to appObject.
        /// </summary>
        public AscomNISMToiletDeviceElement(AscomNismToilet loc) : this()
        {
            this.appObject = loc;
        }

        #endregion constructors

        /// <summary>
        /// Overrides the base fallback to use this class's registered "normal" key. RedrawAction
        /// reaches it only with no state and no presence active.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        {
            get
            {
                return ObtainImage("normal");
            }
        }

        /// <summary>
        /// Registers 42 keys. Nine of them are two-argument entries that give a lookup key its own
        /// .png file name, which lets keys such as "Critical medical alarm" and "Medical alarm"
        /// contain spaces. Each key passed to ObtainImage in this class is on this list, so a key
        /// string must change in both places together.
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
            // The four critical entries store their images under shorter names. For example,
            // CriticalMedicalAlarmPersonnel maps to CriticalPersonnel.png.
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
            // The presence images reuse the state names as keys: assistencePresence maps to
            // NormalAssistence.png and staffPresence to NormalPersonnel.png.
            bitmapEntries.Add("assistencePresence", "NormalAssistence.png");
            bitmapEntries.Add("NormalBoth");
            bitmapEntries.Add("staffPresence", "NormalPersonnel.png");
            bitmapEntries.Add("NormalServiceAssistence");
            bitmapEntries.Add("NormalServiceBoth");
            bitmapEntries.Add("NormalServicePersonnel");
            bitmapEntries.Add("Service");
            // The bare technical-alarm image, keyed as techAlarm and stored as TechnicalAlarm.png.
            bitmapEntries.Add("techAlarm", "TechnicalAlarm.png");
            bitmapEntries.Add("TechnicalAlarmBoth");
            bitmapEntries.Add("TechnicalAlarmAssistence");
            bitmapEntries.Add("TechnicalAlarmPersonnel");
        }

        /// <summary>
        /// Returns the image for a toilet with State.alarm active. An emergency is tested first,
        /// then an assistance call, then a medical call. If none of them holds, the plain "Medical
        /// alarm" image is returned. Inside each call kind, service wins over technical alarm, and
        /// presence then selects the suffix.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage AlarmImage
        {
            get
            {
                // Read before branching. The emergency branch ignores both values.
                var hasService = HasActive(State.service);
                var hasTAlarm = HasActive(State.techAlarm);
                var emg = HasEmergency;
                // An emergency shows presence only. Example: an emergency with both kinds of
                // presence plus techAlarm still gives CriticalMedicalAlarmBoth.
                if (emg)
                {
                    // The presence order used everywhere in this class: both present, then
                    // assistance alone, then staff alone, then no suffix.
                    if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                    {
                        return ObtainImage("CriticalMedicalAlarmBoth");
                    }
                    else
                    {
                        // Example: an emergency with only assistance present stops here at
                        // CriticalMedicalAlarmAssistence.
                        if (HasActive(State.assistencePresence))
                        {
                            return ObtainImage("CriticalMedicalAlarmAssistence");
                        }
                        else
                        {
                            // Staff alone gives CriticalMedicalAlarmPersonnel. Nobody present
                            // gives "Critical medical alarm" (Critical.png).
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
                    // Assistance call first: if HasMedicalCall is also true, it is not reached.
                    if (HasAsistence)
                    {
                        // With service active, the technical-alarm test is skipped. Example: an
                        // assistance call with service, techAlarm and nobody present gives
                        // AssistenceCallService.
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
                            // Reached only when service is inactive.
                            if (hasTAlarm)
                            {
                                // Example: an assistance call with techAlarm and only
                                // staffPresence gives AssistenceCallPersonnelTechnicalAlarm.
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
                                // With no service and no technical alarm, the plain
                                // assistance-call images remain, down to "assistenceCall"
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
                        // Same shape as the assistance branch, with the MedicalAlarm key family.
                        if (hasService)
                        {
                            // Example: a medical call with service and only assistencePresence
                            // gives MedicalAlarmAssistenceService.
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
                            // Technical-alarm medical images, reached only when service is
                            // inactive.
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
                                // With nobody present, this branch returns "Medical alarm", the
                                // same key used as the final fallback below.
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
                        // No emergency and no call kind despite State.alarm, so the plain
                        // medical-alarm image is returned.
                        return ObtainImage("Medical alarm");
                    }
                }
            }
        }

        /// <summary>
        /// Sets the toilet image on each redraw using this priority: alarm, damage, assistance
        /// call, medical call, forced open or technical alarm, service, then presence alone. The
        /// first active step decides, and exactly one SetImageSourceAsync call is made.
        /// </summary>
        protected override void RedrawAction()
        {
            // hasService and hasTAlarm serve only the call branches. The later branches query
            // HasActive directly.
            var hasAlarm = HasActive(State.alarm);
            var hasService = HasActive(State.service);
            var hasTAlarm = HasActive(State.techAlarm);

            // An active State.alarm hands the choice to AlarmImage, where damage plays no part.
            // Without the alarm, damage is tested before any call. Example: damage plus a medical
            // call, with no service, technical alarm or presence, gives "damage" without
            // State.alarm and "Medical alarm" with it.
            if (hasAlarm)
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                // Damage hides every call, service and presence marker while State.alarm is off.
                if (HasActive(State.damage))
                {
                    SetImageSourceAsync(ObtainImage("damage"));
                }
                else
                {
                    // HasEmergency is not consulted on this path. The call branches below use the
                    // same keys as AlarmImage's non-emergency branches, so a call without
                    // emergency or damage looks the same with or without State.alarm.
                    if (HasAsistence)
                    {
                        // Example: an assistance call with service and only staffPresence gives
                        // AssistenceCallPersonnelService.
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
                            // Technical alarm without service. Example: both kinds of presence
                            // give AssistenceCallBothTechnicalAlarm.
                            if (hasTAlarm)
                            {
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
                                // Plain assistance call, varied only by presence.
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
                                            // Nobody present, so the bare "assistenceCall" key is
                                            // used.
                                            SetImageSourceAsync(ObtainImage("assistenceCall"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (HasMedicalCall)
                    {
                        // Medical call. Service again outranks technical alarm.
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
                            // Example: a medical call with techAlarm, no service and nobody
                            // present gives MedicalAlarmTechnicalAlarm.
                            if (hasTAlarm)
                            {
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
                                // Plain medical call, varied only by presence.
                                if (HasActive(State.staffPresence) && HasActive(State.assistencePresence))
                                {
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
                                            // Ends on "Medical alarm", stored as MedicalAlarm.png.
                                            SetImageSourceAsync(ObtainImage("Medical alarm"));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (HasActive(State.ForcedOpen) || HasActive(State.techAlarm))
                    {
                        // Forced open and technical alarm share these images. They outrank service
                        // here, unlike inside the call branches. Example: no call, with
                        // State.ForcedOpen, service and only staffPresence active, gives
                        // TechnicalAlarmPersonnel.
                        if (HasActive(State.assistencePresence) && HasActive(State.staffPresence))
                        {
                            SetImageSourceAsync(ObtainImage("TechnicalAlarmBoth"));
                        }
                        else
                        {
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
                        // Service on an otherwise quiet toilet. Example: both kinds of presence
                        // give NormalServiceBoth, and nobody present gives "Service".
                        if (HasActive(State.assistencePresence) && HasActive(State.staffPresence))
                        {
                            SetImageSourceAsync(ObtainImage("NormalServiceBoth"));
                        }
                        else
                        {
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
                        // No alarm, damage, call, forced open, technical alarm or service, so only
                        // presence is shown: NormalBoth, then "assistencePresence", then
                        // "staffPresence".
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
                                    // Nothing is active, so NormalImage is used, which resolves to
                                    // the "normal" key.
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
