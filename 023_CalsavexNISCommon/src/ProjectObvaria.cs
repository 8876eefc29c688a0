/*
 * Defines the object tree that Json.NET fills when reading a project description, with
 * JsonProperty mapping each snake_case key to a property. ProjectObvaria is the root and holds a
 * name, a contract number, a version, and arrays of units, sectors and areas. Each
 * ObvariaJSONCentral unit nests its inputs, outputs, relays, monitoring units, detectors,
 * expanders, I/O devices and cameras, and monitoring units, expanders and I/O devices nest arrays
 * of their own. Properties marked with a JsonConverter are read through that converter, and the
 * rest use Json.NET's default conversion; the classes hold data only.
 */
using Newtonsoft.Json;
using System;
using System.Net;

namespace Calsavex.NIS.Common
{
  public class ProjectObvaria
  {
    /// <summary>
    /// Name goes through the string converter, while ContractNumber and Version use default string
    /// reading.
    /// </summary>
    [JsonProperty("name")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string Name { get; set; }
    [JsonProperty("contract_number")]
    public string ContractNumber { get; set; }
    [JsonProperty("version")]
    public string Version { get; set; }
    /// <summary>
    /// The "flu" key holds the unit array; when the key is absent the array stays null, as every
    /// array property here does.
    /// </summary>
    [JsonProperty("flu")]
    public ObvariaJSONCentral[] UnitsCentral { get; set; }
    [JsonProperty("sector")]
    public ObvariaJSONSector[] Sectors { get; set; }
    [JsonProperty("area")]
    public ObvariaJSONArea[] Areas { get; set; }
  }

  /// <summary>
  /// One unit, with its own and an external endpoint, a bypass value and every device array
  /// attached to it. FluId, FluSerialNumber and FluAccessCode carry no converter, unlike the other
  /// scalar fields of this class.
  /// </summary>
  public class ObvariaJSONCentral
  {
    [JsonProperty("id")]
    public int FluId { get; set; }
    [JsonProperty("sn")]
    public string FluSerialNumber { get; set; }
    [JsonProperty("access_code")]
    public string FluAccessCode { get; set; }
    /// <summary>
    /// Both IP properties are read through ObvariaJSONIpConverter into an IPAddress, and the
    /// matching ports go through the integer converter.
    /// </summary>
    [JsonProperty("ip")]
    [JsonConverter(typeof(ObvariaJSONIpConverter))]
    public IPAddress FluIP { get; set; }
    [JsonProperty("port")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FluPort { get; set; }
    /// <summary>
    /// ext_ip and ext_port form a second endpoint next to ip and port.
    /// </summary>
    [JsonProperty("ext_ip")]
    [JsonConverter(typeof(ObvariaJSONIpConverter))]
    public IPAddress FluExternIP { get; set; }
    [JsonProperty("ext_port")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FluExternPort { get; set; }
    [JsonProperty("bypass")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FluBypass { get; set; }
    [JsonProperty("inputs")]
    public ObvariaJSONInput[] FluInputs { get; set; }
    [JsonProperty("outputs")]
    public ObvariaJSONOutput[] FluOutputs { get; set; }
    [JsonProperty("relays")]
    public ObvariaJSONRelay[] FluRelays { get; set; }
    /// <summary>
    /// Detectors appear both directly under the unit ("fla") and inside each monitoring unit, in
    /// the same ObvariaJSONDetector shape.
    /// </summary>
    [JsonProperty("flm")]
    public ObvariaJSONMonitoringUnit[] MonitoringUnits { get; set; }
    [JsonProperty("fla")]
    public ObvariaJSONDetector[] Detectors { get; set; }
    [JsonProperty("fle")]
    public ObvariaJSONExpander[] Expanders { get; set; }
    [JsonProperty("iodevice")]
    public ObvariaJSONIodevice[] IODevices { get; set; }
    [JsonProperty("camera")]
    public ObvariaJSONCamera[] Cameras { get; set; }
  }

  /// <summary>
  /// Input, output and relay entries share one shape: an order number, an optional event number, an
  /// optional area number and a negation value.
  /// </summary>
  public class ObvariaJSONInput
  {
    [JsonProperty("order")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int InputNumber { get; set; }
    /// <summary>
    /// Required.Default lets the key be absent or null, and the int? type keeps that case as null
    /// instead of 0; outputs and relays use the same pairing.
    /// </summary>
    [JsonProperty("event", Required = Required.Default)]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int? EventNumber { get; set; }
    [JsonProperty("area", Required = Required.Default)]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int? AreaNumber { get; set; }
    /// <summary>
    /// Negation is a plain int, so an absent key leaves it at 0.
    /// </summary>
    [JsonProperty("negation")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Negation { get; set; }
  }

  /// <summary>
  /// Same key layout as ObvariaJSONInput, with OutputNumber in place of InputNumber;
  /// ObvariaJSONOutputIODevice extends it.
  /// </summary>
  public class ObvariaJSONOutput
  {
    [JsonProperty("order")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int OutputNumber { get; set; }
    [JsonProperty("event", Required = Required.Default)]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int? EventNumber { get; set; }
    [JsonProperty("area", Required = Required.Default)]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int? AreaNumber { get; set; }
    [JsonProperty("negation")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Negation { get; set; }
  }

  public class ObvariaJSONRelay
  {
    [JsonProperty("order")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int RelayNumber { get; set; }
    [JsonProperty("event", Required = Required.Default)]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int? EventNumber { get; set; }
    [JsonProperty("area", Required = Required.Default)]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int? AreaNumber { get; set; }
    [JsonProperty("negation")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Negation { get; set; }
  }

  /// <summary>
  /// Monitoring unit with an IP endpoint, an RS-485 address, numeric mode and preference values,
  /// and its own detector array.
  /// </summary>
  public class ObvariaJSONMonitoringUnit
  {
    [JsonProperty("id")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FlmId { get; set; }
    [JsonProperty("sn")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string FlmSerialNumber { get; set; }
    [JsonProperty("ip")]
    [JsonConverter(typeof(ObvariaJSONIpConverter))]
    public IPAddress FlmIP { get; set; }
    [JsonProperty("port")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FlmPort { get; set; }
    [JsonProperty("rs485_address")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FlmRS485Address { get; set; }
    /// <summary>
    /// The key is matched exactly as written, spelling included, so the string must stay as it is
    /// for the value to be read.
    /// </summary>
    [JsonProperty("prefered_com")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FlmPreferedCom { get; set; }
    [JsonProperty("mode")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FlmMode { get; set; }
    [JsonProperty("recv_flm")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Flmreceive { get; set; }
    [JsonProperty("bypass")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FlmBypass { get; set; }
    [JsonProperty("fla")]
    public ObvariaJSONDetector[] Detectors { get; set; }
  }

  public class ObvariaJSONDetector
  {
    /// <summary>
    /// Detector entry, used both under a unit and under a monitoring unit; its flm, sector and area
    /// keys are all read as integers.
    /// </summary>
    [JsonProperty("id")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int DetectorId { get; set; }
    [JsonProperty("type")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int DetectorType { get; set; }
    /// <summary>
    /// Holds the monitoring unit id the detector reports to, which links it to
    /// ObvariaJSONMonitoringUnit.FlmId.
    /// </summary>
    [JsonProperty("flm")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int FlmId { get; set; }
    [JsonProperty("sector")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int SectorId { get; set; }
    /// <summary>
    /// Unlike the area numbers of inputs, outputs and relays, AreaId is a plain int, so an absent
    /// key leaves it at 0.
    /// </summary>
    [JsonProperty("area", Required = Required.Default)]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int AreaId { get; set; }
    [JsonProperty("bypass")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Bypass { get; set; }
  }

  /// <summary>
  /// Expander with a type, a serial number and a bypass value, carrying the same input, output and
  /// relay arrays as a unit.
  /// </summary>
  public class ObvariaJSONExpander
  {
    [JsonProperty("id")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int ExpanderId { get; set; }
    [JsonProperty("type")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int ExpanderType { get; set; }
    [JsonProperty("sn")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string ExpanderSerialNumber { get; set; }
    [JsonProperty("bypass")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Bypass { get; set; }
    [JsonProperty("inputs")]
    public ObvariaJSONInput[] ExpanderInputs { get; set; }
    [JsonProperty("outputs")]
    public ObvariaJSONOutput[] ExpanderOutputs { get; set; }
    [JsonProperty("relays")]
    public ObvariaJSONRelay[] ExpanderRelays { get; set; }
  }

  /// <summary>
  /// I/O device with a local and an external endpoint, three protocol numbers, a community string,
  /// and its own input and output lists.
  /// </summary>
  public class ObvariaJSONIodevice
  {
    [JsonProperty("id")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Id { get; set; }
    [JsonProperty("type")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int DeviceType { get; set; }
    [JsonProperty("sn")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string SerialNumber { get; set; }
    [JsonProperty("access_code")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string DeviceAccessCode { get; set; }
    [JsonProperty("ip")]
    [JsonConverter(typeof(ObvariaJSONIpConverter))]
    public IPAddress Ip { get; set; }
    [JsonProperty("port")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Port { get; set; }
    [JsonProperty("ext_ip")]
    [JsonConverter(typeof(ObvariaJSONIpConverter))]
    public IPAddress ExternIp { get; set; }
    [JsonProperty("ext_port")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int ExternPort { get; set; }
    [JsonProperty("proto_net")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int NetworkProtocol { get; set; }
    [JsonProperty("proto_app")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int ApplicationProtocol { get; set; }
    [JsonProperty("proto_ver")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int ProtocolVersion { get; set; }
    [JsonProperty("bypass")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Bypass { get; set; }
    [JsonProperty("community")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string CommunityString { get; set; }
    /// <summary>
    /// Inputs and outputs use the IODevice subclasses, so each entry also reads an "oid" string
    /// besides the inherited keys.
    /// </summary>
    [JsonProperty("inputs")]
    public ObvariaJSONInputIODevice[] IODeviceInputs { get; set; }
    [JsonProperty("outputs")]
    public ObvariaJSONOutputIODevice[] IODeviceOutputs { get; set; }
  }

  /// <summary>
  /// Inherits the order, event, area and negation mappings from ObvariaJSONInput and adds the "oid"
  /// key.
  /// </summary>
  public class ObvariaJSONInputIODevice : ObvariaJSONInput
  {
    [JsonProperty("oid")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string ObjectId { get; set; }
  }

  /// <summary>
  /// Output counterpart of ObvariaJSONInputIODevice, adding "oid" to the inherited
  /// ObvariaJSONOutput keys.
  /// </summary>
  public class ObvariaJSONOutputIODevice : ObvariaJSONOutput
  {
    [JsonProperty("oid")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string ObjectId { get; set; }
  }
  /// <summary>
  /// Camera with a type, a protocol id and name read as strings, an IP endpoint, an RS-485 address
  /// and presets.
  /// </summary>
  public class ObvariaJSONCamera
  {
    [JsonProperty("id")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int CameraId { get; set; }
    [JsonProperty("type")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int CameraType { get; set; }
    [JsonProperty("protocol_id")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string ProtocolId { get; set; }
    [JsonProperty("protocol_name")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string ProtocolName { get; set; }
    [JsonProperty("name")]
    [JsonConverter(typeof(ObvariaJSONStringConverter))]
    public string Name { get; set; }
    [JsonProperty("ip")]
    [JsonConverter(typeof(ObvariaJSONIpConverter))]
    public IPAddress Ip { get; set; }
    [JsonProperty("port")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int Port { get; set; }
    [JsonProperty("rs485_address")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int RS485Address { get; set; }
    /// <summary>
    /// PresetsCnt comes from its own key; nothing in this class compares it with the length of
    /// CameraPresets.
    /// </summary>
    [JsonProperty("presets_cnt")]
    [JsonConverter(typeof(ObvariaJSONIntegerConverter))]
    public int PresetsCnt { get; set; }
    /// <summary>
    /// Preset entries are read into PresetObvaria by default deserialization, since this property
    /// has no converter attribute.
    /// </summary>
    [JsonProperty("presets")]
    public PresetObvaria[] CameraPresets { get; set; }
  }
}
