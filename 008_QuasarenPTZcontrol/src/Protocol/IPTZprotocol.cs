namespace Quasaren.PTZcontrol.Protocol
{
	/// <summary>
	/// PTZ Protocol Packet을 생성하는 메소드를 가지는 인터페이스
	/// </summary>
	public interface IPTZprotocol
	{
		/// <summary>
		/// 입력된 파라미터로 정의된 프로토콜셋의 패킷을 생성한다.
		/// </summary>
		/// <param name="CamID">장치 ID</param>
		/// <param name="X">수평 이동 값</param>
		/// <param name="Y">수직 이동 값</param>
		/// <param name="Z">Zoom 값</param>
		/// <param name="function">명령 유형</param>
		/// <param name="param">기타 변수</param>
		/// <returns></returns>
		byte[] MakePacket(byte CamID, int X, int Y, int Z, byte function, params int[] param);
	}
}
