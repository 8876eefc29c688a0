/*
 * Panel limits set at construction for zones, users, partitions, fobs, Prox and outputs; only
 * MaxUsers can be set again later.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class SystemCapabilities
    {
        public SystemCapabilities(int maxZones, int maxUsers, int maxPartitions, int maxFobs, int maxProx, int maxOutputs)
        {
            MaxZones = maxZones;
            MaxUsers = maxUsers;
            MaxPartitions = maxPartitions;
            MaxFobs = maxFobs;
            MaxProx = maxProx;
            MaxOutputs = maxOutputs;
        }

        public int MaxZones { get; private set; }

        int _MaxUsers { get; set; }
        public int MaxUsers
        {
            get
            {
                // Reads are capped at 95 while the stored value stays as given. Example: 128 reads
                // as 95, and 40 reads as 40.
                if (_MaxUsers <= 95)
                {
                    return _MaxUsers;
                }
                return 95;
            }
            set
            {
                _MaxUsers = value;
            }
        }

        public int MaxPartitions { get; private set; }

        public int MaxFobs { get; private set; }

        public int MaxProx { get; private set; }

        public int MaxOutputs { get; private set; }
    }
}
