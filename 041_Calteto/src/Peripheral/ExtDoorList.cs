/*
 * DoorList subtype that adds no members and differs from DoorList only by type.
 */
namespace Calteto.Peripheral
{
	public class ExtDoorList: DoorList
	{
		
	}
}
