/*
 * Starts an audio connection through "StartAudioConnection"; the body appends the audio id and
 * then the zone id.
 */
using NorroTor.Enums;
using System.Collections.Generic;

namespace NorroTor.Messages
{
	public class StartAudioConnection : RemoteProcedureCallBase
    {
		protected override string ProcedureName { get { return "StartAudioConnection"; ; } }

		private uint IdAudio { get; }

		private uint IdZone { get; }

		/// <summary>
		/// The audio id comes before the zone id, each as a UINT32 tag plus four bytes after the
		/// base body.
		/// </summary>
		protected override byte[] MessageData
		{
			get
			{
				List<byte> bytes = new List<byte>();
				bytes.AddRange(base.MessageData);
				bytes.Add((byte)DataType.UINT32);
				bytes.AddRange(Tools.ConverterUIntToBytes(IdAudio));

				bytes.Add((byte)DataType.UINT32);
				bytes.AddRange(Tools.ConverterUIntToBytes(IdZone));

				return bytes.ToArray();
			}
		}

	
		public StartAudioConnection(uint idAudio, uint idZone) : base()
        {
			IdAudio = idAudio;
			IdZone = idZone;
		}

	}
}
