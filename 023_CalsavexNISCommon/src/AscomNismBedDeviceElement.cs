/*
 * Chooses which picture a bed location shows from the combination of its active states. The
 * constructors set the bed image folder and can attach the bed object. InitImages registers every
 * picture key the class later passes to ObtainImage. RedrawAction walks the active states in a
 * fixed priority and hands the chosen bitmap to SetImageSourceAsync. When the alarm state is
 * active it defers to AlarmImage, which repeats the same breakdown: call type, then a service or
 * technical-alarm modifier, then a presence suffix.
 */
namespace Calsavex.NIS.Common
{
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Device element that represents bed location.
    /// </summary>
    [System.Serializable]
    public class AscomNismBedDeviceElement : AscomNismLocationDeviceElement, IImages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismBedDeviceElement"/> class.
        /// </summary>
        public AscomNismBedDeviceElement()
        {
            // The base constructor runs before this body and sets the generic location folder, so
            // these assignments replace it and bed pictures are looked up under the bed folder
            // instead.
            this.ImagePath = @"Ascom\NISM\Bed\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismBedDeviceElement"/> class.
        /// </summary>
        /// <param name="loc">Location service.</param>
        public AscomNismBedDeviceElement(AscomNismBed loc)
            : this()
        {
            // Chaining to the parameterless constructor sets the image folder and file set before
            // the bed object is stored.
            this.appObject = loc;
        }

        /// <summary>
        /// Gets normal image.
        /// </summary>
        protected override BitmapImage NormalImage
        {
            // RedrawAction shows this only when no alarm, damage, call, technical, forced-open or
            // service state is active and neither presence state is set.
            get { return this.ObtainImage("normal"); }
        }

        /// <summary>
        /// Initializes bitmap entries.
        /// </summary>
        protected override void InitImages()
        {
            // Each key registered here is a string later passed to ObtainImage, so keys must match
            // exactly, including case and spaces; 'assistenceCall' and 'Medical alarm' differ from
            // the capitalised 'AssistenceCall...' and 'MedicalAlarm...' keys. The two-argument
            // calls pair a key with a separate .png name, for example 'Critical medical alarm'
            // with 'Critical.png', while the one-argument calls give only the key. A new state
            // picture needs both an entry here and a matching branch in AlarmImage or
            // RedrawAction.
            this.bitmapEntries.Add("assistenceCall", "AssistenceCall.png");
            this.bitmapEntries.Add("AssistenceCallAssistence");
            this.bitmapEntries.Add("AssistenceCallAssistenceService");
            this.bitmapEntries.Add("AssistenceCallAssistenceTechnicalAlarm");
            this.bitmapEntries.Add("AssistenceCallBoth");
            this.bitmapEntries.Add("AssistenceCallBothService");
            this.bitmapEntries.Add("AssistenceCallBothTechnicalAlarm");
            this.bitmapEntries.Add("AssistenceCallPersonnel");
            this.bitmapEntries.Add("AssistenceCallPersonnelService");
            this.bitmapEntries.Add("AssistenceCallPersonnelTechnicalAlarm");
            this.bitmapEntries.Add("AssistenceCallService");
            this.bitmapEntries.Add("AssistenceCallTechnicalAlarm");
            this.bitmapEntries.Add("Critical medical alarm", "Critical.png");
            this.bitmapEntries.Add("CriticalMedicalAlarmAssistence", "CriticalAssistence.png");
            this.bitmapEntries.Add("CriticalMedicalAlarmBoth", "CriticalBoth.png");
            this.bitmapEntries.Add("CriticalMedicalAlarmPersonnel", "CriticalPersonnel.png");
            this.bitmapEntries.Add("damage");
            this.bitmapEntries.Add("Medical alarm", "MedicalAlarm.png");
            this.bitmapEntries.Add("MedicalAlarmAssistence");
            this.bitmapEntries.Add("MedicalAlarmAssistenceService");
            this.bitmapEntries.Add("MedicalAlarmAssistenceTechnicalAlarm");
            this.bitmapEntries.Add("MedicalAlarmBoth");
            this.bitmapEntries.Add("MedicalAlarmBothService");
            this.bitmapEntries.Add("MedicalAlarmBothTechnicalAlarm");
            this.bitmapEntries.Add("MedicalAlarmPersonnel");
            this.bitmapEntries.Add("MedicalAlarmPersonnelService");
            this.bitmapEntries.Add("MedicalAlarmPersonnelTechnicalAlarm");
            this.bitmapEntries.Add("MedicalAlarmService");
            this.bitmapEntries.Add("MedicalAlarmTechnicalAlarm");
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("assistencePresence", "NormalAssistence.png");
            this.bitmapEntries.Add("NormalBoth");
            this.bitmapEntries.Add("staffPresence", "NormalPersonnel.png");
            this.bitmapEntries.Add("NormalServiceAssistence");
            this.bitmapEntries.Add("NormalServiceBoth");
            this.bitmapEntries.Add("NormalServicePersonnel");
            this.bitmapEntries.Add("Service");
            this.bitmapEntries.Add("techAlarm", "TechnicalAlarm.png");
            this.bitmapEntries.Add("TechnicalAlarmBoth");
            this.bitmapEntries.Add("TechnicalAlarmAssistence");
            this.bitmapEntries.Add("TechnicalAlarmPersonnel");
        }

        /// <summary>
        /// Gets image that underlines alarm state.
        /// </summary>
        protected override BitmapImage AlarmImage
        {
            // Picks the call type first, then the service or technical-alarm modifier, then the
            // presence suffix, returning the bitmap for the first matching combination.
            get
            {
                // HasEmergency reads State.alarm, the same state RedrawAction tests before calling
                // this getter, so on that path the critical pictures are chosen. The critical
                // branch ignores service and technical alarm and varies only by presence.
                if (this.HasEmergency)
                {
                    // Both presence states must be tested before either one alone. If these tests
                    // were moved later, the single-presence tests would match first and the Both
                    // picture would never show.
                    if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                    {
                        return this.ObtainImage("CriticalMedicalAlarmBoth");
                    }
                    else if (this.HasActive(State.assistencePresence))
                    {
                        return this.ObtainImage("CriticalMedicalAlarmAssistence");
                    }
                    else if (this.HasActive(State.staffPresence))
                    {
                        return this.ObtainImage("CriticalMedicalAlarmPersonnel");
                    }
                    else
                    {
                        // No presence state is active, so the plain critical picture is used.
                        return this.ObtainImage("Critical medical alarm");
                    }
                }
                else if (this.HasAsistence)
                {
                    // Service is tested before technical alarm, so an assistance call with both
                    // active gets the Service variant. For example, assistenceCall, service,
                    // techAlarm and staffPresence yield 'AssistenceCallPersonnelService'.
                    if (this.HasActive(State.service))
                    {
                        if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("AssistenceCallBothService");
                        }
                        else if (this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("AssistenceCallAssistenceService");
                        }
                        else if (this.HasActive(State.staffPresence))
                        {
                            return this.ObtainImage("AssistenceCallPersonnelService");
                        }
                        else
                        {
                            return this.ObtainImage("AssistenceCallService");
                        }
                    }
                    else if (this.HasActive(State.techAlarm))
                    {
                        // Reached only when service is not active.
                        if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("AssistenceCallBothTechnicalAlarm");
                        }
                        else if (this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("AssistenceCallAssistenceTechnicalAlarm");
                        }
                        else if (this.HasActive(State.staffPresence))
                        {
                            return this.ObtainImage("AssistenceCallPersonnelTechnicalAlarm");
                        }
                        else
                        {
                            return this.ObtainImage("AssistenceCallTechnicalAlarm");
                        }
                    }
                    else
                    {
                        // Neither service nor technical alarm is active, so presence alone decides
                        // the picture.
                        if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("AssistenceCallBoth");
                        }
                        else if (this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("AssistenceCallAssistence");
                        }
                        else if (this.HasActive(State.staffPresence))
                        {
                            return this.ObtainImage("AssistenceCallPersonnel");
                        }
                        else
                        {
                            // This lowercase key is registered with its own .png name in
                            // InitImages.
                            return this.ObtainImage("assistenceCall");
                        }
                    }
                }
                else if (this.HasMedicalCall)
                {
                    // The medical-call branch is consulted only when there is no assistance call,
                    // so a location with both calls active shows the assistance picture.
                    if (this.HasActive(State.service))
                    {
                        if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("MedicalAlarmBothService");
                        }
                        else if (this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("MedicalAlarmAssistenceService");
                        }
                        else if (this.HasActive(State.staffPresence))
                        {
                            return this.ObtainImage("MedicalAlarmPersonnelService");
                        }
                        else
                        {
                            return this.ObtainImage("MedicalAlarmService");
                        }
                    }
                    else if (this.HasActive(State.techAlarm))
                    {
                        if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("MedicalAlarmBothTechnicalAlarm");
                        }
                        else if (this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("MedicalAlarmAssistenceTechnicalAlarm");
                        }
                        else if (this.HasActive(State.staffPresence))
                        {
                            return this.ObtainImage("MedicalAlarmPersonnelTechnicalAlarm");
                        }
                        else
                        {
                            return this.ObtainImage("MedicalAlarmTechnicalAlarm");
                        }
                    }
                    else
                    {
                        if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("MedicalAlarmBoth");
                        }
                        else if (this.HasActive(State.assistencePresence))
                        {
                            return this.ObtainImage("MedicalAlarmAssistence");
                        }
                        else if (this.HasActive(State.staffPresence))
                        {
                            return this.ObtainImage("MedicalAlarmPersonnel");
                        }
                        else
                        {
                            // The plain medical-call picture, registered under the key 'Medical
                            // alarm'.
                            return this.ObtainImage("Medical alarm");
                        }
                    }
                }
                else
                {
                    // With none of the emergency, assistance or medical-call states active, the
                    // getter still returns the plain medical-call picture.
                    return this.ObtainImage("Medical alarm");
                }
            }
        }

        /// <summary>
        /// Redraws image with current state.
        /// </summary>
        protected override void RedrawAction()
        {
            // States are checked in priority order, and the first match decides the whole picture:
            // alarm, damage, assistance call, medical call, forced open or technical alarm,
            // service, then presence alone. For example, damage together with an active assistance
            // call shows 'damage', because damage is tested first.
            if (this.HasActive(State.alarm))
            {
                // Delegates to AlarmImage, so the critical picture varies with presence in the
                // same way as there.
                this.SetImageSourceAsync(this.AlarmImage);
            }
            else if (this.HasActive(State.damage))
            {
                // Damage outranks every call state but has a single picture with no presence or
                // modifier variants.
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else if (this.HasAsistence)
            {
                // Same breakdown as the assistance branch of AlarmImage, written as a flat else-if
                // chain. The presence tests come after the service and technical-alarm tests, so
                // they are reached only when neither is active.
                if (this.HasActive(State.service))
                {
                    if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallBothService"));
                    }
                    else if (this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallAssistenceService"));
                    }
                    else if (this.HasActive(State.staffPresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallPersonnelService"));
                    }
                    else
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallService"));
                    }
                }
                else if (this.HasActive(State.techAlarm))
                {
                    if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallBothTechnicalAlarm"));
                    }
                    else if (this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallAssistenceTechnicalAlarm"));
                    }
                    else if (this.HasActive(State.staffPresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallPersonnelTechnicalAlarm"));
                    }
                    else
                    {
                        this.SetImageSourceAsync(this.ObtainImage("AssistenceCallTechnicalAlarm"));
                    }
                }
                else if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("AssistenceCallBoth"));
                }
                else if (this.HasActive(State.assistencePresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("AssistenceCallAssistence"));
                }
                else if (this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("AssistenceCallPersonnel"));
                }
                else
                {
                    this.SetImageSourceAsync(this.ObtainImage("assistenceCall"));
                }
            }
            else if (this.HasMedicalCall)
            {
                // Checked only after the assistance branch fails, and mirrors the medical-call
                // breakdown in AlarmImage. Example: medicalCall, techAlarm and assistencePresence
                // yield 'MedicalAlarmAssistenceTechnicalAlarm'.
                if (this.HasActive(State.service))
                {
                    if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmBothService"));
                    }
                    else if (this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmAssistenceService"));
                    }
                    else if (this.HasActive(State.staffPresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmPersonnelService"));
                    }
                    else
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmService"));
                    }
                }
                else if (this.HasActive(State.techAlarm))
                {
                    if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmBothTechnicalAlarm"));
                    }
                    else if (this.HasActive(State.assistencePresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmAssistenceTechnicalAlarm"));
                    }
                    else if (this.HasActive(State.staffPresence))
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmPersonnelTechnicalAlarm"));
                    }
                    else
                    {
                        this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmTechnicalAlarm"));
                    }
                }
                else if (this.HasActive(State.staffPresence) && this.HasActive(State.assistencePresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmBoth"));
                }
                else if (this.HasActive(State.assistencePresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmAssistence"));
                }
                else if (this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("MedicalAlarmPersonnel"));
                }
                else
                {
                    // A medical call with no modifier and no presence state.
                    this.SetImageSourceAsync(this.ObtainImage("Medical alarm"));
                }
            }
            else if (this.HasActive(State.ForcedOpen) || this.HasActive(State.techAlarm))
            {
                // ForcedOpen and techAlarm share the technical-alarm pictures. This branch is
                // reached only when no alarm, damage or call state is active, so a technical alarm
                // alongside a call appears as that call's TechnicalAlarm variant instead. The Both
                // case is still tested before the single presence cases.
                if (this.HasActive(State.assistencePresence) && this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("TechnicalAlarmBoth"));
                }
                else if (this.HasActive(State.assistencePresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("TechnicalAlarmAssistence"));
                }
                else if (this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("TechnicalAlarmPersonnel"));
                }
                else
                {
                    // This lowercase key is registered with its own .png name.
                    this.SetImageSourceAsync(this.ObtainImage("techAlarm"));
                }
            }
            else if (this.HasActive(State.service))
            {
                // Service without any call or technical alarm uses the NormalService pictures; the
                // plain one is the capitalised key 'Service'.
                if (this.HasActive(State.assistencePresence) && this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("NormalServiceBoth"));
                }
                else if (this.HasActive(State.assistencePresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("NormalServiceAssistence"));
                }
                else if (this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("NormalServicePersonnel"));
                }
                else
                {
                    this.SetImageSourceAsync(this.ObtainImage("Service"));
                }
            }
            else
            {
                // No alarm, damage, call, technical, forced-open or service state is active, so
                // only presence picks the picture.
                if (this.HasActive(State.assistencePresence) && this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("NormalBoth"));
                }
                else if (this.HasActive(State.assistencePresence))
                {
                    // The presence keys reuse the state names and are paired with their own .png
                    // names in InitImages.
                    this.SetImageSourceAsync(this.ObtainImage("assistencePresence"));
                }
                else if (this.HasActive(State.staffPresence))
                {
                    this.SetImageSourceAsync(this.ObtainImage("staffPresence"));
                }
                else
                {
                    // Plain idle picture, read through NormalImage from the 'normal' key.
                    this.SetImageSourceAsync(this.NormalImage);
                }
            }
        }
    }
}
