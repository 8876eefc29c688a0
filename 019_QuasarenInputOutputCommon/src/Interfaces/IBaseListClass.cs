/*
 * Internal contract for a class holding a list of StreamSupervisor objects that can report whether
 * an entry with a given name exists.
 */
using Quasaren.InputOutputCommon.Stream;
using System.Collections.Generic;

namespace Quasaren.InputOutputCommon.Interfaces
{
	interface IBaseListClass
	{
		List<StreamSupervisor> List { get; set; }

		bool Exists(string Name);

	}
}
