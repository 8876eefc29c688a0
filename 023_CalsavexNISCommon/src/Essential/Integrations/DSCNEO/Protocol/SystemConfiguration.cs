/*
 * Collects the panel's zone, partition and user configuration through separate updates. Every
 * Update or Set method looks up the record by number, creating and appending it when absent, and
 * then changes one field. Calls can therefore come in any order, and repeated numbers update the
 * same record. The lists are exposed directly and searched linearly.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.ExtensionMethods;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class SystemConfiguration
    {
        List<ZoneDefinition> zones = new List<ZoneDefinition>();
        List<PartitionConfiguration> partitions = new List<PartitionConfiguration>();
        List<UserConfiguration> users = new List<UserConfiguration>();
        public void SetPartitionAssigment(int number)
        {
            // Only sets IsActive to true; nothing here clears it.
            getOrCreatePartitionDefinition(number).IsActive = true;
        }
        public void UpdateZoneAssigment(int partition, int zoneNumber)
        {
            // Adds the partition to the zone's list; ZoneDefinition ignores duplicates.
            getOrCreateZoneDefinition(zoneNumber).addPartition(partition);
        }
        public void UpdateZoneName(int number, string name)
        {
            // Zone and partition names are trimmed and user labels are not; a null name throws
            // here.
            getOrCreateZoneDefinition(number).Name = name.Trim();
        }
        public void UpdateUserLabel(int number, string name)
        {
            getOrCreateUser(number).Name = name;
        }
        public void UpdateUserCodePartitionAssignments(int userNb, byte[] partitionAssignments)
        {
            getOrCreateUser(userNb).PartitionAssignments = partitionAssignments;
        }

        public void UpdateUserIfCodeOrProximityTagIsAssigned(int userNb, byte[] codeAndPartitionAssigned)
        {
            var user = getOrCreateUser(userNb);

            // The user is created even when the input is null or empty, and the flags then keep
            // their previous values. Otherwise IsBitSet positions 0 and 1 of the first byte set
            // the two flags.
            if (codeAndPartitionAssigned != null && codeAndPartitionAssigned.Length >= 1)
            {
                user.IsCodeAssigned = codeAndPartitionAssigned[0].IsBitSet(0);
                user.IsProximityTag = codeAndPartitionAssigned[0].IsBitSet(1);
            }
        }

        public void UpdateUserCodeAttributes(int userNb, byte[] accessCodeAttribute)
        {
            getOrCreateUser(userNb).AccessCodeAttributes = accessCodeAttribute;
        }

        public void UpdateUserCode(int userNb, byte[] accessCode)
        {
            getOrCreateUser(userNb).AccessCode = accessCode;
        }

        /// <summary>
        /// Returns the live list, so changes made by callers affect lookups here.
        /// </summary>
        public List<ZoneDefinition> Zones { get { return zones; } }

        public void UpdateType(int number, ZoneType zoneType)
        {
            getOrCreateZoneDefinition(number).Type = zoneType;
        }


        public List<PartitionConfiguration> Partitions { get { return partitions; } }

        public void UpdatePartitionName(int number, string name)
        {
            getOrCreatePartitionDefinition(number).Name = name.Trim();
        }


        public List<UserConfiguration> Users { get { return users; } }

        ZoneDefinition getOrCreateZoneDefinition(int zoneNumber)
        {
            // FirstOrDefault returns the first match, and records are added only when none exists,
            // so numbers stay unique as long as records are added only through these methods.
            ZoneDefinition zone = Zones.Where(definition => definition.Number == zoneNumber).FirstOrDefault();
            if (zone == null)
            {
                zone = new ZoneDefinition() { Number = zoneNumber };
                Zones.Add(zone);
            }
            return zone;
        }

        UserConfiguration getOrCreateUser(int userNumber)
        {
            UserConfiguration user = Users.Where(configuration => configuration.Number == userNumber).FirstOrDefault();
            if (user == null)
            {
                user = new UserConfiguration() { Number = userNumber };
                Users.Add(user);
            }
            return user;
        }

        PartitionConfiguration getOrCreatePartitionDefinition(int partitionNumber)
        {
            PartitionConfiguration partition = Partitions.Where(configuration => configuration.Number == partitionNumber).FirstOrDefault();
            if (partition == null)
            {
                partition = new PartitionConfiguration() { Number = partitionNumber };
                Partitions.Add(partition);
            }
            return partition;
        }
    }
}
