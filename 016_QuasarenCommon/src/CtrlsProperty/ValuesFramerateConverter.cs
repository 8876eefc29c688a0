using System;
using System.Collections;
using System.Windows.Forms;

namespace Quasaren.Common.CtrlsProperty
{
	/// <summary>
	/// Converter for frame rate values.
	/// </summary>
    public class ValuesFramerateConverter : StandardValuesIntConverter
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the ValuesFramerateConverter class. 
		/// </summary>
		public ValuesFramerateConverter()

        : base()
		{
			// These are the only frame rates offered in the property editor, listed in ascending
			// order; add new choices here.
			values = new ArrayList(new int[] {1,2,3,4,5,10,15,25});
		}

		#endregion
	}

}
