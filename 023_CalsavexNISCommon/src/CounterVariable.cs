/*
 * Holds a long counter value for a device and counter, keeping the number in one AtomicLong
 * exposed as Integer. Value, the arithmetic methods and the Set* methods all forward to that
 * object, so their success flags and out results are whatever AtomicLong reports. Clone builds a
 * new instance through the private constructor with the same name, id, value, device id and
 * counter id.
 */
using System;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class CounterVariable : NumericVariable< long >
	{
		public long DeviceId { get; set; }
		public long CounterId{ get; set; }
		public long CounterCorrectionId { get; set; }
		public bool CounterIsRemoved { get; set; }
		/// <summary>
		/// Left out of XML serialization, so a deserialized instance has a null CounterName until
		/// it is set again.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string CounterName { get; set; }

		private AtomicLong integer;

		/// <summary>
		/// Creates the AtomicLong up front so Value and the arithmetic methods have an object to
		/// forward to.
		/// </summary>
		public CounterVariable()
		{
			Integer = new AtomicLong();
		}
		public CounterVariable( string name, long value, long deviceId, long counterId, string counterName ) : base( name )
		{
			Integer = new AtomicLong( value );
			DeviceId = deviceId;
			CounterId = counterId;
			CounterName = counterName;
		}
		/// <summary>
		/// Passes the id to the base so a copy made by Clone keeps the original Id.
		/// </summary>
		private CounterVariable( string name, long id, long value, long deviceId, long counterId) : base( name, id )
		{
			Integer = new AtomicLong( value );
			DeviceId = deviceId;
			CounterId = counterId;
		}
		// NumericVariable [ ..
		[System.Xml.Serialization.XmlIgnore]
		public AtomicLong Integer
		{
			get{ return integer; }
			set{ integer = value;    }
		}

		public override long Value
		{
			get{ return Integer.Value;    }
			set{ Integer.Value = value;   }
		}
		/// <summary>
		/// For Value equal to long.MinValue the negation wraps back to long.MinValue in an
		/// unchecked context.
		/// </summary>
		public override long NegativeValue
		{
			get{ return -Value;    }
		}
		public override long Minimum
		{
			get{ return long.MinValue;    }
		}
		public override long Maximum
		{
			get{ return long.MaxValue;    }
		}

		public override bool SetValue( long newValue, out long oldValue )
		{ return Integer.SetValue( newValue, out oldValue ); }
		public override bool Add( long value, out long result )
		{ return Integer.Add( value, out result ); }
		public override bool Substract( long value, out long result )
		{ return Integer.Substract( value, out result ); }
		public override bool Multiply( long value, out long result )
		{ return Integer.Multiply( value, out result ); }
		public override bool Divide( long value, out long result )
		{ return Integer.Divide( value, out result ); }
		public override long Negate()
		{ return Integer.Negate(); }
		public override bool SetSum( long value0, long value1, out long result )
		{ return Integer.SetSum( value0, value1, out result ); }
		public override bool SetDifference( long value0, long value1, out long result )
		{ return Integer.SetDifference( value0, value1, out result ); }
		public override bool SetProduct( long value0, long value1, out long result )
		{ return Integer.SetProduct( value0, value1, out result ); }
		public override bool SetQuotient( long value0, long value1, out long result )
		{ return Integer.SetQuotient( value0, value1, out result ); }


		/// <summary>
		/// The copy gets its own AtomicLong, so later changes to either instance don't reach the
		/// other; CounterName, CounterCorrectionId and CounterIsRemoved are not passed and keep
		/// their defaults.
		/// </summary>
		public override NumericVariable<long> Clone()
		{
			return new CounterVariable(Name, Id, Value, DeviceId, CounterId);
		}
	}
}
