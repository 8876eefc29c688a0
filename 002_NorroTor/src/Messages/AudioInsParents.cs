/*
 * Uses the id-list base to request "GetAudioInsParents", so the reply is parsed as a list of
 * unsigned numbers.
 */
namespace NorroTor.Messages
{
	public class AudioInsParents : RemoteProcedureCallIdsBase
	{
		protected override string ProcedureName
		{
			get
			{
				return "GetAudioInsParents";
			}
		}


		public AudioInsParents() : base() { }

		public AudioInsParents(uint startOffsetOfReturnedList) : base(startOffsetOfReturnedList) { }
	}
}
