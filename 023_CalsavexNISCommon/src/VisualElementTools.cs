/*
 * Turns application objects into visual elements and supplies display names for element types. A
 * map of translated names is filled once by the static constructor and read by
 * ObtainTranslatedTypeName, which falls back to the bare type name. NewDeviceIcoElement turns
 * Polon and CDG zones into icon elements and passes every other object to NewDeviceElement.
 * NewDeviceElement is a long ordered chain of type tests in which the first matching branch picks
 * the element class, and nested tests pick a more specific element within a device family. Objects
 * that no branch matches end up as a DetectorElement.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.ImageDeviceElement;
using Utilities;

using System;
using System.Windows;
using System.Collections.Generic;

using Translation;


namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Every member is static, so the only state is the one shared name map, and no instance is
    /// ever needed.
    /// </summary>
    public class VisualElementTools
    {
        /// <summary>
        /// Keyed by exact runtime type. Each value is the display text that was looked up once
        /// during type initialization. Lookups never walk base types, so a subclass of a mapped
        /// type is not found here.
        /// </summary>
        private static Dictionary<Type, String> translatedTypeNameDictionary;

        /// <summary>
        /// Runs before the first access to any static member, so the map is always filled before
        /// ObtainTranslatedTypeName reads it. If a translation lookup or an Add throws here, the
        /// type fails to initialize and every later use of the class throws a
        /// TypeInitializationException.
        /// </summary>
        static VisualElementTools()
        {
            InitTranslatedTypeNameDictionary();
        }

        /// <summary>
        /// Example: typeof(ClockElement) returns the translated "Clock" text, while a subclass of
        /// ClockElement, or any other unmapped type, returns its own plain Name with no namespace
        /// and no translation. A null type makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string ObtainTranslatedTypeName(Type type)
        {
            if (translatedTypeNameDictionary.ContainsKey(type))
            {
                return translatedTypeNameDictionary[type];
            }

            return type.Name.ToString();
        }

        /// <summary>
        /// Each entry pairs an element type with a key passed to dictionary.Instance. The
        /// translated text is stored rather than the key, and it is taken at the moment of
        /// initialization. Nothing here rebuilds the map afterwards.
        /// </summary>
        private static void InitTranslatedTypeNameDictionary()
        {
            translatedTypeNameDictionary = new Dictionary<Type, String>();

            // Dictionary.Add throws on a repeated key, so listing a type a second time would make
            // type initialization fail. Each key string must match a translation key exactly,
            // including spaces and case.
            translatedTypeNameDictionary.Add(typeof(AlarmButtonElement), dictionary.Instance["Link"]);
            translatedTypeNameDictionary.Add(typeof(PictureElement), dictionary.Instance["Picture"]);
            translatedTypeNameDictionary.Add(typeof(PhotoElement), dictionary.Instance["PhotoFromCard"]);
            translatedTypeNameDictionary.Add(typeof(TextElement), dictionary.Instance["InformationFromCard"]);
            translatedTypeNameDictionary.Add(typeof(DisplayElement), dictionary.Instance["Camera display"]);
            translatedTypeNameDictionary.Add(typeof(LabelElement), dictionary.Instance["Label"]);
            translatedTypeNameDictionary.Add(typeof(ReactionButtonElement), dictionary.Instance["Reaction button"]);
            translatedTypeNameDictionary.Add(typeof(PTZControlElement), dictionary.Instance["PTZ"]);
            translatedTypeNameDictionary.Add(typeof(PlayElement), dictionary.Instance["Play"]);
            translatedTypeNameDictionary.Add(typeof(NavigationPointElement), dictionary.Instance["NavigationPoint"]);
            translatedTypeNameDictionary.Add(typeof(VirtualZone), dictionary.Instance["Virtual zone"]);
            translatedTypeNameDictionary.Add(typeof(ClockElement), dictionary.Instance["Clock"]);
            translatedTypeNameDictionary.Add(typeof(VariableElement), dictionary.Instance["Virtual variable"]);
            translatedTypeNameDictionary.Add(typeof(SynopticTableElement), dictionary.Instance["Synoptic table"]);
            translatedTypeNameDictionary.Add(typeof(NLogControlElement), dictionary.Instance["Stack of current events"]);
            translatedTypeNameDictionary.Add(typeof(UsersElement), dictionary.Instance["Users"]);
            translatedTypeNameDictionary.Add(typeof(StentofonCallRequestsElement), dictionary.Instance["StentofonCallRequests"]);
            translatedTypeNameDictionary.Add(typeof(NotExistedDeviceElement), dictionary.Instance["NotExistedDeviceElement"]);
            translatedTypeNameDictionary.Add(typeof(TriggerButtonElement), dictionary.Instance["Edit trigger button"]);
            translatedTypeNameDictionary.Add(typeof(AlarmStackElement), dictionary.Instance["Alarm stack"]);
            translatedTypeNameDictionary.Add(typeof(MeasureElement), dictionary.Instance["Measure data"]);

        }

        /// <summary>
        /// Only PolonZone and CDGZone get the icon-style ZoneIcoImageDeviceElement here;
        /// NewDeviceElement would give either of them a plain ZoneElement instead. Every other
        /// object, null included, gets exactly what NewDeviceElement returns.
        /// </summary>
        public static DeviceElement NewDeviceIcoElement(AppObject appObject)
        {
            if (appObject is PolonZone)
            {
                return new ZoneIcoImageDeviceElement(appObject as PolonZone);
            }
            else if (appObject is CDGZone)
            {
                return new ZoneIcoImageDeviceElement(appObject as CDGZone);
            }
            return NewDeviceElement(appObject);
        }

        /// <summary>
        /// Branches are tested top to bottom and the first "is" match returns. When a type also
        /// passes a test placed earlier, that earlier branch wins, so a new subtype must be placed
        /// above any branch for one of its base types. Family branches such as AscomNismLocation,
        /// Detector, Partition, Output, Input, AnalogInput, PolonLinearElement and Door test their
        /// subtypes inside. A null object fails every "is" test and reaches the final
        /// DetectorElement.
        /// </summary>
        public static DeviceElement NewDeviceElement(AppObject appObject)
        {
            if (appObject is ListecCentral)
            {
                // Each branch hands the constructor the object cast with "as" to the type its test
                // has just confirmed, so the cast cannot yield null here.
                return new ListecCentralDeviceElement(appObject as ListecCentral);
            }
            else if (appObject is ListecSensor)
            {
                return new ListecSensorDeviceElement(appObject as ListecSensor);
            }
            else if (appObject is ListecLine)
            {
                return new ListecLineDeviceElement(appObject as ListecLine);
            }
            else if (appObject is ListecZone)
            {
                return new ListecZoneElement(appObject as ListecZone);
            }

            else if (appObject is AscomNismServer)
            {
                // The Ascom server, phone and phone-group types each get their own element. They
                // are tested before the AscomNismLocation family below.
                return new AscomNISMServerDeviceElement(appObject as AscomNismServer);
            }
            else if (appObject is UniteServer)
            {
                return new AscomUniteDeviceElement(appObject as UniteServer);
            }
            else if (appObject is UnitePhone)
            {
                return new AscomUnitePhoneDeviceElement(appObject as UnitePhone);
            }
            else if (appObject is UnitePhoneGroup)
            {
                return new AscomUnitePhoneGroupDeviceElement(appObject as UnitePhoneGroup);
            }
            else if (appObject is AscomNismLocation)
            {
                // Within the location family the specific kinds are tested first. A location of
                // any other kind falls to the generic AscomNismLocationDeviceElement, so this
                // branch returns in every case.
                if (appObject is AscomNismBuilding)
                {
                    return new AscomNismBuildingDeviceElement(appObject as AscomNismBuilding);
                }
                else if (appObject is AscomNismFloor)
                {
                    return new AscomNismFloorDeviceElement(appObject as AscomNismFloor);
                }
                else if (appObject is AscomNismCorridor)
                {
                    return new AscomNismCorridorDeviceElement(appObject as AscomNismCorridor);
                }
                else if (appObject is AscomNismRoom)
                {
                    return new AscomNismRoomDeviceElement(appObject as AscomNismRoom);
                }
                else if (appObject is AscomNismBed)
                {
                    return new AscomNismBedDeviceElement(appObject as AscomNismBed);
                }
                else if (appObject is AscomNismToilet)
                {
                    return new AscomNISMToiletDeviceElement(appObject as AscomNismToilet);
                }
                else
                {
                    return new AscomNismLocationDeviceElement(appObject as AscomNismLocation);
                }
            }

            else if (appObject is BellarelDevice)
            {
                return new BellarelDeviceElement(appObject as BellarelDevice);
            }

            else if (appObject is LANControllerInput)
            {
                // LANControllerInput is drawn as V1000InputElement. Because it is tested above the
                // Input family branch, it is taken here even if it also derives from Input.
                return new V1000InputElement(appObject as LANControllerInput);
            }

            else if (appObject is MPDUSocketInput)
            {
                return new MPDUSocketInputElement(appObject as MPDUSocketInput);
            }

            else if (appObject is LanControllerV4InputDigital)
            {
                return new LanControllerV4InputDigitalElement(appObject as LanControllerV4InputDigital);
            }

            else if (appObject is VaryaCentralUnit)
            {
                // The Varya and Obvaria units, expanders, monitoring units and sectors each map
                // one to one onto their own element classes.
                return new VaryaCentralUnitDeviceElement(appObject as VaryaCentralUnit);
            }

            else if (appObject is VaryaExpander)
            {
                return new VaryaExpanderDeviceElement(appObject as VaryaExpander);
            }

            else if (appObject is VaryaMonitoringUnit)
            {
                return new VaryaMonitoringUnitDeviceElement(appObject as VaryaMonitoringUnit);
            }

            else if (appObject is VaryaSector)
            {
                return new VaryaSectorDeviceElement(appObject as VaryaSector);
            }

            else if (appObject is ObvariaCentralUnit)
            {
                return new ObvariaCentralUnitDeviceElement(appObject as ObvariaCentralUnit);
            }

            else if (appObject is ObvariaExpander)
            {
                return new ObvariaExpanderDeviceElement(appObject as ObvariaExpander);
            }

            else if (appObject is ObvariaMonitoringUnit)
            {
                return new ObvariaMonitoringUnitDeviceElement(appObject as ObvariaMonitoringUnit);
            }

            else if (appObject is ObvariaSector)
            {
                return new ObvariaSectorDeviceElement(appObject as ObvariaSector);
            }
            else if (appObject is HartmannKey)
            {
                return new HartmannKeyElement(appObject as HartmannKey);
            }
            else if (appObject is SaikDeviceChild)
            {
                // SaikDeviceChild uses SaikKeyElement. SaikRelay in the Output family reuses the
                // same class, and the parent SaikDevice is handled much further down by
                // SaikDeviceElement.
                return new SaikKeyElement(appObject as SaikDeviceChild);
            }
            else if (appObject is DSC)
            {
                // A DSC object is passed as CommonSystem to CentralElement, the same element class
                // the general CommonSystem branch builds, but it is decided here, ahead of every
                // branch below.
                return new CentralElement(appObject as CommonSystem);
            }
            else if (appObject is BellarelCentral)
            {
                return new BellarelCentralElement(appObject as BellarelCentral);
            }

            else if (appObject is StreamShot)
            {
                // StreamShot is tested before Stream. Both build StreamElement with the same
                // second argument, true, and differ only in the cast.
                return new StreamElement(appObject as StreamShot, true);
            }

            else if (appObject is Stream)
            {
                return new StreamElement(appObject as Stream, true);
            }

            else if (appObject is QUASARENOutput)
            {
                // QUASARENOutput and QUASARENInput get the generic OutputElement and InputElement,
                // cast to Output and Input. Because they are tested above the Output and Input
                // families, they never reach the subtype checks there.
                return new OutputElement(appObject as Output);
            }

            else if (appObject is QUASARENInput)
            {
                return new InputElement(appObject as Input);
            }

            else if (appObject is Stentofon)
            {
                return new StentofonCentralElement(appObject as Stentofon);
            }

            else if (appObject is StentofonStation)
            {
                return new StentofonStationElement(appObject as StentofonStation);
            }

            else if (appObject is StentofonNode)
            {
                return new StentofonNodeElement(appObject as StentofonNode);
            }

            else if (appObject is BellarelSensor)
            {
                return new BellarelSensorDeviceElement(appObject as BellarelSensor);
            }
            else if (appObject is Detector)
            {
                // Kantech and KantechRest detectors are handed to their element constructors as
                // plain Detector, and the other kinds are handed over as their own type.
                if (appObject is KantechDetector)
                {
                    return new KantechDetectorElement(appObject as Detector);
                }
                else if (appObject is KantechRestDetector)
                {
                    return new KantechRestDetectorElement(appObject as Detector);
                }
                else if (appObject is KaDeDetectorBase)
                {
                    return new ScheduleDetectorElement(appObject as KaDeDetectorBase);
                }
                else if (appObject is SiemensDetector)
                {
                    return new SiemensDetectorElement(appObject as SiemensDetector);
                }
                else if (appObject is VaryaDetector)
                {
                    // Varya and Obvaria detectors choose between the FLA and FLG element by asking
                    // the device itself, not by type.
                    if (((VaryaDetector)appObject).IsVaryaFLADetector())
                    {
                        return new VaryaDetectorFLADeviceElement(appObject as VaryaDetector);
                    }

                    return new VaryaDetectorFLGDeviceElement(appObject as VaryaDetector);
                }
                else if (appObject is ObvariaDetector)
                {
                    if (((ObvariaDetector)appObject).IsObvariaFLADetector())
                    {
                        return new ObvariaDetectorFLADeviceElement(appObject as ObvariaDetector);
                    }

                    return new ObvariaDetectorFLGDeviceElement(appObject as ObvariaDetector);
                }

                // Reached by Detector objects that match none of the kinds above, so every
                // detector gets some element from this branch.
                return new DetectorElement(appObject as Detector);

            }
            else if (appObject is DetectorMulti)
            {
                // DetectorMulti objects are passed untyped. DscNeoDetector gets its own element,
                // and every other multi detector gets the generic DetectorElement.
                if (appObject is DscNeoDetector)
                {
                    return new DscNeoDetectorElement(appObject);
                }

                return new DetectorElement(appObject);
            }

            else if (appObject is Partition)
            {
                // The partition kinds of each system are tested in turn, and any other Partition
                // gets PartitionElement, so this branch always returns.
                if (appObject is KantechPartition)
                {
                    return new KantechPartitionElement(appObject as KantechPartition);
                }
                else if (appObject is KantechRestPartition)
                {
                    return new KantechRestPartitionElement(appObject as KantechRestPartition);
                }
                else if (appObject is SiemensArea)
                {
                    return new SiemensPartitionElement(appObject as SiemensArea);
                }
                else if (appObject is GalaxyGroup)
                {
                    return new GalaxyGroupElement(appObject as GalaxyGroup);
                }
                else if (appObject is IntegraPartition)
                {
                    return new IntegraPartitionElement(appObject as IntegraPartition);
                }
                else if (appObject is DscNeoPartition)
                {
                    return new PartitionDscNeoElement(appObject as DscNeoPartition);
                }
                else if (appObject is VaryaArea)
                {
                    return new VaryaAreaElement(appObject as VaryaArea);
                }
                else if (appObject is ObvariaArea)
                {
                    return new ObvariaAreaElement(appObject as ObvariaArea);
                }
                else
                {
                    return new PartitionElement(appObject as Partition);
                }
            }

            else if (appObject is GalaxyDCMModule)
            {
                // The Galaxy DCM module, DCM reader, keypad and RIO module each map one to one
                // onto their own element classes.
                return new GalaxyDCMModuleElement(appObject as GalaxyDCMModule);
            }

            else if (appObject is GalaxyDCMReader)
            {
                return new GalaxyDCMReaderElement(appObject as GalaxyDCMReader);
            }

            else if (appObject is GalaxyKeypad)
            {
                return new GalaxyKeypadElement(appObject as GalaxyKeypad);
            }

            else if (appObject is GalaxyRioModule)
            {
                return new GalaxyRioElement(appObject as GalaxyRioModule);
            }


            else if (appObject is PPOZCentral)
            {
                // PPOZCentral, CDGCentral, Polon6000 and Polon all build FireCentralElement from
                // the object cast to CommonSystem. They sit above the general CommonSystem branch,
                // which would otherwise give them a CentralElement.
                return new FireCentralElement(appObject as CommonSystem);
            }
            else if (appObject is CDGCentral)
            {
                return new FireCentralElement(appObject as CommonSystem);
            }

            else if (appObject is CDGBaseElement)
            {
                // CDGBaseElement is tested before CDGZone, CDGInput, CDGOutput and CDGMagOutput.
                // Any of those types that derive from it get CDGDetectorDeviceElement here. A
                // CDGZone reaching this method gets ZoneElement, while NewDeviceIcoElement gives
                // it the icon form instead.
                return new CDGDetectorDeviceElement(appObject as CDGBaseElement);
            }

            else if (appObject is CDGZone)
            {
                return new ZoneElement(appObject as CDGZone);
            }

            else if (appObject is CDGInput)
            {
                return new CDGInputElement(appObject as CDGInput);
            }

            else if (appObject is CDGOutput)
            {
                return new CDGOutputElement(appObject as CDGOutput);
            }

            else if (appObject is CDGMagOutput)
            {
                // CDGMagOutput reuses CDGOutputElement, the same element class as CDGOutput.
                return new CDGOutputElement(appObject as CDGMagOutput);
            }

            else if (appObject is Polon6000)
            {
                return new FireCentralElement(appObject as CommonSystem);
            }

            else if (appObject is Polon6000CentralModule)
            {
                return new FireModule6000Element(appObject as Polon6000CentralModule);
            }

            else if (appObject is Polon6000Node)
            {
                return new Node6000Element(appObject as Polon6000Node);
            }

            else if (appObject is Polon6000Line)
            {
                // Only addressed and conventional lines return from here. A Polon6000Line of any
                // other kind leaves this branch without returning, skips every remaining test in
                // the chain, and reaches the final DetectorElement.
                if (appObject is Polon6000AddressedLine)
                {
                    return new InteractiveLine6000Element(appObject as Polon6000AddressedLine);
                }
                else if (appObject is Polon6000ConventionalLine)
                {
                    return new ConventionalLine6000Element(appObject as Polon6000ConventionalLine);
                }
            }

            else if (appObject is PolonACR4001_6000)
            {
                return new FireACR6000Element(appObject as PolonACR4001_6000);
            }

            else if (appObject is PolonADC4001_6000)
            {
                return new FireADC6000Element(appObject as PolonADC4001_6000);
            }
            else if (appObject is Polon6000ROP)
            {
                return new ROP6000Element(appObject as Polon6000ROP);
            }
            else if (appObject is Polon6000FireDetector)
            {
                return new FireDetector6000Element(appObject as Polon6000FireDetector);
            }
            else if (appObject is Polon6000LinearElement)
            {
                // The signalling models listed here, the SAL, SAW and SAB variants, get
                // FireSignalling6000Element, and every other Polon6000 linear element gets
                // FireLinear6000Element. A further signalling model must be added to this
                // condition, otherwise it is drawn as a plain linear element.
                if (
                    appObject is PolonSAL4001_6000 || appObject is PolonSAW6001 || appObject is PolonSAW6006 ||
                        appObject is Polon6000SAB6001_6000 || appObject is Polon6000SAB6006_6000 || appObject is Polon6000_SAB3001 || appObject is Polon6000_SAB3006 || appObject is Polon6000_SAW3001 || appObject is Polon6000_SAW3006
                   )
                    return new FireSignalling6000Element(appObject as Polon6000LinearElement);

                return new FireLinear6000Element(appObject as Polon6000LinearElement);
            }

            else if (appObject is Polon)
            {
                return new FireCentralElement(appObject as CommonSystem);
            }

            else if (appObject is PolonACR4001)
            {
                return new FireACRElement(appObject as PolonACR4001);
            }

            else if (appObject is PolonADC4001)
            {
                return new FireADCElement(appObject as PolonADC4001);
            }
            else if (appObject is PolonROP)
            {
                return new ROPElement(appObject as PolonROP);
            }
            else if (appObject is FireDetector)
            {
                return new FireDetectorElement(appObject as FireDetector);
            }

            else if (appObject is IPPowerSocket)
            {
                return new IPPowerSocketElement(appObject as IPPowerSocket);
            }

            else if (appObject is MPDUSocket)
            {
                // MPDUSocket is tested before Socket, so it keeps MPDUSocketElement even if it
                // derives from Socket. SocketMpdu comes after Socket, so it gets SocketElementMpdu
                // only if it does not pass the Socket test.
                return new MPDUSocketElement(appObject as MPDUSocket);
            }
            else if (appObject is Socket)
            {
                return new SocketElement(appObject as Socket);
            }
            else if (appObject is SocketMpdu)
            {
                return new SocketElementMpdu(appObject as SocketMpdu);
            }
            else if (appObject is PWMOutput)
            {
                return new PWMOutputElement(appObject as PWMOutput);
            }
            else if (appObject is Output)
            {
                // Output subtypes are checked one by one. SaikRelay reuses SaikKeyElement, and any
                // output not listed gets the generic OutputElement, so this branch always returns.
                if (appObject is Polon6000Output)
                {
                    return new FireOutput6000Element(appObject as Polon6000Output);
                }
                else if (appObject is PolonOutput)
                {
                    return new FireOutputElement(appObject as PolonOutput);
                }
                else if (appObject is VaryaOutput)
                {
                    return new VaryaOutputDeviceElement(appObject as VaryaOutput);
                }
                else if (appObject is VaryaRelay)
                {
                    return new VaryaRelayDeviceElement(appObject as VaryaRelay);
                }
                else if (appObject is ObvariaOutput)
                {
                    return new ObvariaOutputDeviceElement(appObject as ObvariaOutput);
                }
                else if (appObject is ObvariaRelay)
                {
                    return new ObvariaRelayDeviceElement(appObject as ObvariaRelay);
                }
                else if (appObject is BellarelOutput)
                {
                    return new BellarelOutputDeviceElement(appObject as BellarelOutput);
                }
                else if (appObject is SaikRelay)
                {
                    return new SaikKeyElement(appObject as SaikRelay);
                }
                else if (appObject is LanControllerV4Output)
                {
                    return new LanControllerOutputElement(appObject as LanControllerV4Output);
                }

                else
                {
                    return new OutputElement(appObject as Output);
                }
            }
            else if (appObject is Input)
            {
                // Input subtypes are checked one by one. ValbeBexInput is drawn as an untyped
                // DetectorElement, and AssaInput uses a direct cast that the "is" test has already
                // made certain. Any other input gets InputElement.
                if (appObject is Polon6000Input)
                {
                    return new FireInput6000Element(appObject as Polon6000Input);
                }
                else if (appObject is PolonInput)
                {
                    return new FireInputElement(appObject as PolonInput);
                }
                else if (appObject is ValbeBexInput)
                {
                    return new DetectorElement(appObject);
                }
                else if (appObject is AssaInput)
                {
                    return new AssaInputElement((AssaInput)appObject);
                }
                else if (appObject is VaryaInput)
                {
                    return new VaryaInputDeviceElement(appObject as VaryaInput);
                }
                else if (appObject is ObvariaInput)
                {
                    return new Calsavex.NIS.Common.Essential.Visualization.VisualElements.ImageDeviceElement.ObvariaInputDeviceElement(appObject as ObvariaInput);
                }
                else
                {
                    return new InputElement(appObject as Input);
                }
            }
            else if (appObject is AnalogInput)
            {
                // The two LanControllerV4 sensor types get their own elements, and every other
                // AnalogInput gets AnalogInputElement.
                if (appObject is LanControllerV4DsSensor)
                {
                    return new LanControllerV4DsSensorElement(appObject as LanControllerV4DsSensor);
                }
                else if (appObject is LanControllerV4I2CSensor)
                {
                    return new LanControllerV4I2CSensorElement(appObject as LanControllerV4I2CSensor);
                }
                else
                {
                    return new AnalogInputElement(appObject as AnalogInput);
                }
            }
            else if (appObject is PolonLinearElement)
            {
                // Nine 4000-series signalling models each build FireSignallingElement with the
                // same call. PZB6000 gets FirePZBElement, and any other Polon linear element gets
                // FireLinearElement.
                if (appObject is PolonSAL4001)
                {
                    return new FireSignallingElement(appObject as PolonSAL4001);
                }
                else if (appObject is PolonSAW6006_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAW6006_4000);
                }
                else if (appObject is PolonSAW3001_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAW3001_4000);
                }
                else if (appObject is PolonSAW3006_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAW3006_4000);
                }
                else if (appObject is PolonSAB3006_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAB3006_4000);
                }
                else if (appObject is PolonSAB3001_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAB3001_4000);
                }
                else if (appObject is PolonSAW6001_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAW6001_4000);
                }
                else if (appObject is PolonSAB6006_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAB6006_4000);
                }
                else if (appObject is PolonSAB6001_4000)
                {
                    return new FireSignallingElement(appObject as PolonSAB6001_4000);
                }
                else if (appObject is PolonPZB6000_4000)
                {
                    return new FirePZBElement(appObject as PolonPZB6000_4000);
                }
                else
                {
                    return new FireLinearElement(appObject as PolonLinearElement);
                }
            }
            else if (appObject is PolonTSR)
            {
                return new FireTSRElement(appObject as PolonTSR);
            }
            else if (appObject is PolonZone)
            {
                // PolonZone gets ZoneElement here. NewDeviceIcoElement intercepts PolonZone first
                // when the icon form is wanted.
                return new ZoneElement(appObject as PolonZone);
            }
            else if (appObject is Door)
            {
                // Kantech and KantechRest doors are passed as plain Door. KaDeDoorD and
                // ValbeBexDoor share KaDeDoorElement, and any other door gets DoorElement.
                if (appObject is KantechDoor)
                {
                    return new KantechDoorElement(appObject as Door);
                }
                else if (appObject is KantechRestDoor)
                {
                    return new KantechRestDoorElement(appObject as Door);
                }
                else if (appObject is SiemensDoor)
                {
                    return new SiemensDoorElement(appObject as SiemensDoor);
                }
                else if (appObject is IntegraDoor)
                {
                    return new IntegraDoorElement(appObject as IntegraDoor);
                }
                else if (appObject is AssaDoor)
                {
                    return new AssaDoorElement((Door)appObject);
                }
                else if (appObject is KaDeDoorD || appObject is ValbeBexDoor)
                {
                    return new KaDeDoorElement(appObject as Door);
                }
                return new DoorElement(appObject as Door);
            }

            else if (appObject is CommonSystem)
            {
                // The general CommonSystem branch. The specific centrals tested above never reach
                // it, so the order of the central branches decides which element class a system
                // gets.
                return new CentralElement(appObject as CommonSystem);
            }
            else if (appObject is KantechControler)
            {
                return new ControlerElement(appObject as KantechControler);
            }
            else if (appObject is KantechRestController)
            {
                return new ControlerElement(appObject as KantechRestController);
            }
            else if (appObject is KaDeControllerConverterTCPIP)
            {
                // KaDeControllerConverterTCPIP is tested before KaDeControlerBase, and both give
                // KaDeControlerElement, only cast differently.
                return new KaDeControlerElement(appObject as KaDeControllerConverterTCPIP);
            }
            else if ((appObject is KaDeControlerBase))
            {
                return new KaDeControlerElement(appObject as KaDeControlerBase);
            }
            else if (appObject is KaDeControlerSim)
            {
                // KaDeControlerSim uses ControlerElement, like the Kantech controllers, rather
                // than KaDeControlerElement. It is tested after KaDeControlerBase, so it gets this
                // element only if it does not pass that test.
                return new ControlerElement(appObject as KaDeControlerSim);
            }
            else if (appObject is CommandOutput)
            {
                // CommandOutput and DscNeoCommandOutput both build CommandOutputElement from the
                // object cast to SystemElem.
                return new CommandOutputElement(appObject as SystemElem);
            }
            else if (appObject is DscNeoCommandOutput)
            {
                return new CommandOutputElement(appObject as SystemElem);
            }

            else if (appObject is Hartmann)
            {
                return new HartmannElement(appObject as Hartmann);
            }

            else if (appObject is SaikDevice)
            {
                return new SaikDeviceElement(appObject as SaikDevice);
            }

            else if(appObject is AssaController)
            {
                return new AssaControllerElement((AssaController)appObject);
            }
            else if (appObject is Reader)
            {
                return new ReaderElement(appObject as Reader);
            }
            else if (appObject is VAlert)
            {
                // The VAlert central uses SimpleCentralElement, while its line and sensor each get
                // their own element.
                return new SimpleCentralElement(appObject as VAlert);
            }
            else if (appObject is VAlertLine)
            {
                return new VAlertLineElement(appObject as VAlertLine);
            }
            else if (appObject is VAlertSensor)
            {
                return new VAlertSensorElement(appObject as VAlertSensor);
            }

            else if (appObject is CaltetoDoor)
            {
                return new CaltetoDoorElement(appObject as CaltetoDoor);
            }
            else if (appObject is AssaAlarmSystem)
            {
                return new AssaAlarmSystemElement((AssaAlarmSystem)appObject);
            }
            else if (appObject is AssaAlarmArea)
            {
                return new AssaAlarmAreaElement((AssaAlarmArea)appObject);
            }
            else if (appObject is AssaAlarmSection)
            {
                return new AssaAlarmSectionElement((AssaAlarmSection)appObject);
            }

            else if (appObject is AmbientServer)
            {
                // AmbientDevice is tested last of the four Ambient types, so a zone or audio input
                // that derives from it still keeps its own element.
                return new AmbientServerElement((AmbientServer)appObject);
            }
            else if (appObject is AmbientZone)
            {
                return new AmbientZoneElement((AmbientZone)appObject);
            }
            else if (appObject is AmbientAudioInput)
            {
                return new AmbientAudioInputElement((AmbientAudioInput)appObject);
            }
            else if (appObject is AmbientDevice)
            {
                return new AmbientDeviceElement((AmbientDevice)appObject);
            }

            // Fallback for every object that no branch matched, for null, and for a Polon6000Line
            // of neither kind. The element receives the object untyped.
            return new DetectorElement(appObject);
        }
    }
}
