using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.DataStream
{
	/// <summary>
	/// generico spitter
	/// </summary>
	public class DataSplitter
	{
		/// <summary>
		/// Evento scatenato quando un nuovo frame è pronto
		/// </summary>
		public event DataFlowEventHandler NewDataFrameReady;


		/// <summary>
		/// rilascia l'evento
		/// </summary>
		/// <param name="e"></param>
		protected void OnNewDataFrameReady(DataFlowEventArgs e)
		{
			if (NewDataFrameReady != null)
				NewDataFrameReady(this, e);
		}

		/// <summary>
		/// Add data to splitter for analize of data
		/// </summary>
		/// <param name="df"></param>
		/// <returns></returns>
		public virtual ReturnCode AddData(DataFrame df)
		{
			//eventi
			OnNewDataFrameReady(new DataFlowEventArgs(df));

			return ReturnCode.noOperation;
		}
	}
}
