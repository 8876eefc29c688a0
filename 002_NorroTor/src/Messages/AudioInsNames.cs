/*
 * Name-list request for "GetAudioInsNames", optionally starting at a given offset into the
 * returned list.
 */
namespace NorroTor.Messages
{
	public class AudioInsNames : RemoteProcedureCallNamesBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetAudioInsNames";
			}
		}


		public AudioInsNames() : base() { }

		public AudioInsNames(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
