using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Maps each supported model to a preset GalaxyInfoSystem and throws NotImplementedException
    /// for any other value.
    /// </summary>
    public static class GalaxyInfoSystemFactory
    {
        public static GalaxyInfoSystem GetInfoSystem(GalaxyModelType galaxyModelType)
        {
            switch(galaxyModelType)
            {
                case GalaxyModelType.C520:
                    // The arguments are, in order: user count, max groups, send-twice flag,
                    // template count, schedule count, keypad count and input validator. Only C520
                    // sets the send-twice flag.
                    return new GalaxyInfoSystem(999, 32, true, 100, 67, 32, GalaxyProtocol.IsValidInputForGalaxy520);

                case GalaxyModelType.C264:
                    return new GalaxyInfoSystem(999, 32, false, 100, 67, 16, GalaxyProtocol.IsValidInputForGalaxy256);

                case GalaxyModelType.C96:
                    return new GalaxyInfoSystem(250, 16, false, 50, 35, 16, GalaxyProtocol.IsValidInputForGalaxy96);

                case GalaxyModelType.C48:
                    return new GalaxyInfoSystem(100, 8, false, 50, 19, 8, GalaxyProtocol.IsValidInputForGalaxy48);
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
