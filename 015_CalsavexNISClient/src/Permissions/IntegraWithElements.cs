/*
 * Builds, for one Integra unit, lists of controls that place each of its partitions and doors at a
 * byte index and bit. The constructor stores the unit and objects, then scans them for partitions
 * and doors whose ParentId equals the unit's Id.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;


namespace Calsavex.NIS.Client.Permissions
{
   public class IntegraWithElements
   {

      List<AppObject> _appObjects;
      public IntegraWithElements(IntegraEthn integra, Personnel person, List<AppObject> appObjects)
      {
         Integra = integra;
         Person = person;
         _appObjects = appObjects;
         // Integra, _appObjects and both lists must be set before the fill calls, which read them.
         Partitions = new List<ElementArrayByteListControl>();
         Keyboards = new List<ElementArrayByteListControl>();
         fillPartition();
         fillKeyPad();
      }


      public IntegraEthn Integra { get; set; }
      public Personnel Person { get; set; }
      public List<ElementArrayByteListControl> Partitions { get; set; }
      public List<ElementArrayByteListControl> Keyboards { get; set; }
      void fillPartition()
      {
         var partitions = _appObjects.Where(xx => xx is IntegraPartition && ((SystemElem)(xx as IntegraPartition)).ParentId == Integra.Id).Select(xx => xx as IntegraPartition);
         foreach (var pt in partitions)
         {
            // Partition numbers become zero-based; partition 10 gives k 9, byte 1, bit 1.
            var k = pt.PartitionNb - 1;
            var indexNumber = k / 8;
            var b = k % 8;
            Partitions.Add(new ElementArrayByteListControl(pt.Name, indexNumber, b, pt.adminHasAccessToPartition));
         }
      }
      void fillKeyPad()
      {
         var doors = _appObjects.Where(xx => xx is IntegraDoor && ((SystemElem)(xx as IntegraDoor)).ParentId == Integra.Id).Select(xx => xx as IntegraDoor);
         foreach (var pt in doors)
         {
            // Door numbers are not shifted: door 9 gives byte 1, bit 1, and each door control gets
            // true.
            var k = pt.DoorNb;
            var indexNumber = k / 8;
            var b = k % 8;
            Keyboards.Add(new ElementArrayByteListControl(pt.Name, indexNumber, b, true));
         }
      }

   }
}
