/*
 * Defines two serializable holders: CmdBox wraps any object as a package, and CmdPacket carries an
 * action kind, a command code, a value and a target location.
 */
using System;


namespace Quasaren.Common.Base
{
[Serializable]
public class CmdBox
{
	protected object package = null;

	public CmdBox(object package)
	{
		this.package = package;
	}

	public object Package { get { return package; } set { package = value; } }

}

[Serializable]
public class CmdPacket
{
	public enum ECmdDo{ Nothing, Run, Set, Get};
	public ECmdDo cmdType = ECmdDo.Nothing;
	public short cmd = 0;
	public object value = null;
	public ObjectLocation location = new ObjectLocation();

	public CmdPacket()
		:base()
	{
	}

	public CmdPacket(ECmdDo what)
	{
		cmdType = what;
	}


}

}
