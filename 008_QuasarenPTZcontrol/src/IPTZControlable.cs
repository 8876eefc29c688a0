using Quasaren.Common.Enums;
using Quasaren.Common.Enums.PTZ;

namespace Quasaren.PTZcontrol
{
	/// <summary>
	/// PTZ 기능을 제공하는 객체를 정의하는 인터페이스
	/// </summary>
	interface IPTZControlable
	{
		/// <summary>
		/// 카메라 이동 및 설정 명령
		/// </summary>
		/// <param name="cameraProtocol"></param>
		/// <param name="deviceID">장치 ID</param>
		/// <param name="X">팬 이동량</param>
		/// <param name="Y">틸트 이동량</param>
		/// <param name="Z">줌 이동량</param>
		/// <param name="functionMain">CMD 요청 기능 - 상태 확인, 카메라 이동, 설정</param>
		/// <param name="function"></param>
		/// <param name="param">기타 변수</param>
		/// <returns></returns>
		ReturnCode PTZsendCommand(PTZprotocolType cameraProtocol, byte deviceID, int X, int Y, int Z, PTZfunctionMain functionMain, PTZcameraFunction function, params int[] param);
	}
}
