using System;

namespace Quasaren.Devices
{
    [Serializable]
    public class VideoQuality : Quasaren.Common.Base.Config.Quality
    {
        public VideoQuality(Quasaren.Common.Base.Config.QualityCollection owner, string name, int val) :
            base(name, val)
        {
            this.parent = owner;
        }
    }
}
