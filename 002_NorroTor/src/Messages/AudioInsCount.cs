/*
 * Count request whose procedure name is "GetAudioInsCount"; decoding comes from the count base
 * class.
 */
namespace NorroTor.Messages
{
	public class AudioInsCount : RemoteProcedureCallCountBase
    {
		protected override string ProcedureName
		{
			get
			{
				return "GetAudioInsCount";
			}
		}

		public AudioInsCount() : base() { }
	}
}
