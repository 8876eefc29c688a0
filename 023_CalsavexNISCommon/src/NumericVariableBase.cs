/*
 * The shared base for named numeric variables. Its XmlInclude attributes let XML serialization
 * through this type also write and read the bool, long, double and counter subclasses. Each
 * instance has a long Id, a Name that ToString returns, a client-type owner and a change-logging
 * flag.
 */
using System;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(BoolVariable)),
     XmlInclude(typeof(LongVariable)),
     XmlInclude(typeof(DoubleVariable)),
     XmlInclude(typeof(CounterVariable))]
    public class NumericVariableBase : IOwner, IElement
    {
        private ClientType owner;

        public NumericVariableBase()
        {
        }

        public ClientType Owner
        {
            get => owner;
            set => owner = value;
        }

        protected NumericVariableBase(string name)
        {
            Name = name;
            // Takes a fresh id from Kernel; the two-argument constructor keeps the id the caller
            // passes.
            Id = Kernel.GetNewId();
        }

        protected NumericVariableBase(string name, long id)
        {
            Name = name;
            Id = id;
        }

        public override string ToString()
        {
            return Name;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public bool LoggingChange { get; set; }
    }

}
