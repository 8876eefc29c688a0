/*
 * Id-list request for "GetAudioInsIds"; the optional constructor argument sets the list offset
 * sent with the call.
 */
namespace NorroTor.Messages
{
	public class AudioInsIds : RemoteProcedureCallIdsBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetAudioInsIds";
			}
		}

		public AudioInsIds() : base() { }

		public AudioInsIds(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
