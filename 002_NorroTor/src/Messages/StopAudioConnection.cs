/*
 * Stops an audio connection through "StopAudioConnection", sending an audio id and a zone id.
 */
using NorroTor.Enums;
using System.Collections.Generic;

namespace NorroTor.Messages
{
	public class StopAudioConnection : RemoteProcedureCallBase
	{
		protected override string ProcedureName { get { return "StopAudioConnection"; ; } }

		private uint IdAudio { get; }

		private uint IdZone { get; }

		/// <summary>
		/// The audio id and then the zone id, each a UINT32 tag and four bytes, are added after the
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


		public StopAudioConnection(uint idAudio, uint idZone): base()
		{
			IdAudio = idAudio;
			IdZone = idZone;
		}

	}
}
