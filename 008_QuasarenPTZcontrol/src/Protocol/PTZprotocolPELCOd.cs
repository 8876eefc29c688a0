using System;

namespace Quasaren.PTZcontrol.Protocol
{
	/// <summary>
	/// PTZ PELCO D 프로토콜 패킷을 생성하는 클래스
	/// </summary>
	[Serializable]
	public class PTZprotocolPELCOd : PTZprotocol
	{
		/// <summary>
		/// 입력된 파라미터로 PELCO D 프로토콜셋의 패킷을 생성한다.
		/// </summary>
		/// <param name="CamID">장치 ID</param>
		/// <param name="X">수평 이동 값</param>
		/// <param name="Y">수직 이동 값</param>
		/// <param name="Z">Zoom 값</param>
		/// <param name="function">명령 유형</param>
		/// <param name="param">기타 변수</param>
		/// <returns></returns>
		public override byte[] MakePacket(byte CamID, int X, int Y, int Z, byte function, params int[] param)
		{
			byte command1 = 0;
			byte command2 = 0;
			byte command3 = 0;
			byte command4 = 0;

			switch (function)
			{
				#region Control
				case 0x00: // Stop
					{
						command1 = 0;
						command2 = 0;
						command3 = 0;
						command4 = 0;
						break;
					}
				case 0x01: // Pan / Tilt Move
					{
						//// 수평 이동
						if (X < 0)		// 물리적 시계 방향 Max : 0x3F, 0x00 : Stop, 0x02C : Base Speed
						{
							// Direction bits accumulate in command2 with OR, so a single packet
							// can carry pan, tilt and zoom together.
							command2 |= (byte)0x04;
							X = X * -1;
							// Magnitude 0x40 is lowered to 0x3F because it is the highest speed
							// value this packet uses. Anything above 0x40, or below -0x40 once the
							// sign is flipped, still goes to Convert.ToByte unclamped, and values
							// over 255 throw OverflowException.
							if (X == 0x40)
							{
								X--;
							}
							command3 = Convert.ToByte(X);
						}
						else if (X == 0)	// Stop
						{
							// A zero X writes 128 into the pan speed byte while leaving the
							// direction bits clear.
							command3 = 128;
						}
						else if (X > 0)		// 물리적 반시계 방향 Max :  0x3F, 0x00 : Stop, 0x2C : Base Speed
						{
							command2 |= (byte)0x02;
							if (X == 0x40)
							{
								X--;
							}
							command3 = Convert.ToByte(X);
						}
						//// 수직 이동
						if (Y < 0)		// 물리적 하향 Max :  0x3F, 0x00 : Stop, 0x12 : Base Speed
						{
							command2 |= (byte)0x10;
							Y = Y * -1;
							if (Y == 0x40)
							{
								Y--;
							}
							command4 = Convert.ToByte(Y);
						}
						else if (Y == 0)	// Stop
						{
							// A zero Y writes 128 into the tilt speed byte, the same way zero X
							// does for pan.
							command4 = 128;
						}
						else if (Y > 0)		// 물리적 상향 Max :  0x3F, 0x00 : Stop, 0x14 : Base Speed
						{
							command2 |= (byte)0x08;
							if (Y == 0x40)
							{
								Y--;
							}
							command4 = Convert.ToByte(Y);
						}
						//// Zoom
						if (Z < 0)		// ZoomOut
						{
							command2 |= (byte)0x20;
						}
						else if (Z > 0)	// Zoom in
						{
							command2 |= (byte)0x40;
						}
						break;
					}
				case 0x10: // Iris Close
					{
						command1 = 0x04;
						command2 = 0x00;
						command3 = 0x00;
						command4 = 0x00;
						break;
					}
				case 0x11: // Iris Open
					{
						command1 = 0x02;
						command2 = 0x00;
						command3 = 0x00;
						command4 = 0x00;
						break;
					}
				case 0x12: // Focus Near
					{
						command1 = 0x01;
						command2 = 0x00;
						command3 = 0x00;
						command4 = 0x00;
						break;
					}
				case 0x13: // Focus Far
					{
						command1 = 0x00;
						command2 = 0x80;
						command3 = 0x00;
						command4 = 0x00;
						break;
					}
				#endregion Control

				#region Setting
				case 0x30: // Go to
					{
						// Presets outside 1 to 240 return null, so no packet is sent. param must
						// hold at least one element, otherwise IndexOutOfRangeException is thrown.
						if (param[0] <= 240 && param[0] > 0)	// 1 ~ 240
						{
							command1 = 0x00;					// 0000 0000
							command2 = 0x07;					// 0000 0111
							command3 = 0x00;
							command4 = Convert.ToByte(param[0]);					// Preset Num
						}
						else return null;							// Error
						break;
					}
				case 0x31: // Set
					{
						command1 = 0x00;						// 0000 0000
						command2 = 0x03;						// 0000 0011
						command3 = 0x00;
						// Set has no range check. param[0] from 0 to 255 passes through, and
						// values outside that throw in Convert.ToByte.
						command4 = Convert.ToByte(param[0]);						// Preset Num
						break;
					}
				case 0x33: // Delete
					{
						if (param[0] <= 240 && param[0] > 0)	// 1 ~ 240
						{
							command1 = 0x00;					// 0000 0000
							command2 = 0x05;					// 0000 0101
							command3 = 0x00;
							command4 = Convert.ToByte(param[0]);					// Preset Num
						}
						else return null;							// Error
						break;
					}
				case 0x36:
					{
						if (param[0] <= 240 && param[0] > 0)	// 1 ~ 240
						{
							command1 = 0x00;					// 0000 0000
							command2 = 0x23;					// 0010 0011
							command3 = 0x00;
							command4 = Convert.ToByte(param[0]);					// Preset Num
						}
						else return null;							// Error
						break;
					}
				case 0x3B:
					{
						if (param[0] <= 240 && param[0] > 0)	// 1 ~ 240
						{
							command1 = 0x00;					// 0000 0000
							command2 = 0x1B;					// 0001 1011
							command3 = 0x00;
							command4 = Convert.ToByte(param[0]);					// Preset Num
						}
						else return null;							// Error
						break;
					}
					#endregion Setting
				#region Menu
				// Menu commands reuse the Set (0x03) and Go-to (0x07) opcodes with fixed preset
				// numbers rather than a user value.
				case 0x50: // Call
					{
						command1 = 0x00;
						command2 = 0x03;
						command3 = 0x00;
						command4 = 0x5F;
						break;
					}
				case 0x51: // Enter
					{
						command1 = 0x00;
						command2 = 0x03;
						command3 = 0x00;
						command4 = 0x60;
						break;
					}
				case 0x53: // Setup
					{
						command1 = 0x00;			// 0000 0000
						command2 = 0x07;			// 0000 0111
						command3 = 0x00;
						command4 = 0x22;			// PT Speed Max
						break;
					}
				#endregion Menu
				// Unknown function codes return null instead of a packet, so callers must check
				// for null before sending.
				default:
					return null;
			}
			return Protocol(CamID, command1, command2, command3, command4);

		}


		/// <summary>
		/// 송출 패킷 생성
		/// </summary>
		/// <param name="CamID"></param>
		/// <param name="command1"></param>
		/// <param name="command2"></param>
		/// <param name="command3"></param>
		/// <param name="command4"></param>
		/// <returns></returns>
		byte[] Protocol(byte CamID, byte command1, byte command2, byte command3, byte command4)
		{
			// The frame is fixed at 7 bytes: sync, address, four command bytes, then checksum.
			byte[] result = new byte[7];
			result[0] = 0xff;		// Sync Byte
			result[1] = CamID;
			result[2] = command1;
			result[3] = command2;
			result[4] = command3;
			result[5] = command4;
			// Checksum adds bytes 1 to 5 and keeps only the low 8 bits, so the sync byte is left
			// out. Example: CamID 0x01 with 0x00, 0x07, 0x00, 0x05 sums to 0x0D.
			result[6] = (byte)(result[1] + result[2] + result[3] + result[4] + result[5]);		// Checksum = SUM OF BYTE 2-6  (without carry)
			return result;
		}
	}
}
