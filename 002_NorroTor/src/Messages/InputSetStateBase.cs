/*
 * Base for procedure calls that set an input's state; the request body appends the input id and
 * then the state, each as a UINT32-tagged value.
 */
using NorroTor.Enums;
using System.Collections.Generic;

namespace NorroTor.Messages
{
    public abstract class InputSetStateBase: RemoteProcedureCallBase
	{
		private uint IdInput { get; }

		private uint State { get; }


		protected override byte[] MessageData
		{
			get
			{
				List<byte> bytes = new List<byte>();
				bytes.AddRange(base.MessageData);
				bytes.Add((byte)DataType.UINT32);
				bytes.AddRange(Tools.ConverterUIntToBytes(IdInput));

				bytes.Add((byte)DataType.UINT32);
				bytes.AddRange(Tools.ConverterUIntToBytes(State));

				return bytes.ToArray();
			}
		}


		public InputSetStateBase(uint idInput, StateInputOutput state) : base()
		{
			IdInput = idInput;
			// The enum's numeric value is what gets encoded.
			State = (uint)state;
		}
	}
}
