/*
 * Abstract base for controller data that has a name and an index; the constructor sets both, and
 * the overridable schedule array starts unset.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex
{
    public abstract class ValbeBexControllerIndexableDataBase
    {
        public string Name { get; set; }
        public short Index {get; set;}

        public virtual short[] ScheduleArray {get; set;}

            public ValbeBexControllerIndexableDataBase(string name, short index)
            {
                Name = name;
                Index = index;
            }
        }

    }
