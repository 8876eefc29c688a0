using Quasaren.Common.Enums;
using Quasaren.Common.Base.DataStream;

namespace Quasaren.Common.Base.DataStream
{
    /// <summary>
    /// per i frame di eventi
    /// </summary>
    public class DataEventSplitter : DataSplitter
    {
        public override ReturnCode AddData(DataFrame df)
        {
            if (df.head.StreamType == StreamType.Events)
                return base.AddData(df);

            return ReturnCode.InvalidVariable;

        }
    }
}
