using System;

namespace Calsavex.NIS.Common
{
   /// <summary>
   /// Enum with mode information of VisualElement for its constructor
   /// </summary>
   public enum VisualElementInitMode
   {
      /// <summary>
      /// Create a new VisualElement
      /// </summary>
      AddNew,
      /// <summary>
      /// Load element along with its saved settings
      /// </summary>
      LoadAsItIs,
      /// <summary>
      /// Create a new VisualElement just after copy, paste operation
      /// </summary>
      IsCopyPasted,
      LoadOrCopyWithAdaptation
   }
}
