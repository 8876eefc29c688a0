namespace Quasaren.Common.Base.DataStream
{
    /// <summary>
    /// eventi flussi
    /// </summary>
    public class DataFlowEventArgs
    {
        protected DataFrame df;

        public DataFrame Data
        {
            get { return df; }
        }

        public DataFlowEventArgs(DataFrame df)
        {
            this.df = df;
        }
    }
}
