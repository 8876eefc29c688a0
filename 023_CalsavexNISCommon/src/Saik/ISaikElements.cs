/*
 * Declares Saik elements with an id, parent id, name, device id and connection state. A child kind
 * adds key data, a PIN, and assigned employees and timezones.
 */
using IntegrationsCommunication.REST.Saik.JsonDto;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Saik
{
    public interface ISaikElement
    {
        long Id { get; set; }
        long ParentId { get; set; }
        string Name { get; set; }

        bool IsConnected { get; }

        int DeviceId { get; set; }

        /// <summary>
        /// Takes an untyped object, so the type of what is passed is checked only at run time.
        /// </summary>
        bool SetElementState(object dev);

        bool SetConnectedState(bool value);
    }

    public interface ISaikDeviceChild : ISaikElement
    {
        int AssignedSlot { get; set; }
        string ExternalKeyId { get; set; }
        string HWCode { get; set; }
        int KeyId { get; set; }
        long KeyType { get; set; }
        string Pin { get; set; }
        bool SupervisedCollect { get; set; }
        List<SaikPermissionKeyEmployee> AssignedEmployess { get; set; }
        List<SaikPermissionTimezone> AssignedTimezones { get; set; }
        /// <summary>
        /// MakeJsonKeyElement returns a SaikJsonKeyItem built from this child, while
        /// FillPermissions takes one as input.
        /// </summary>
        SaikJsonKeyItem MakeJsonKeyElement();
        void FillPermissions(SaikJsonKeyItem key);
    }
}
