/*
 * Base for identification reads whose request text is "Identify/" followed by the subclass's
 * parameter name.
 */
namespace NorroTor.Messages
{
	public abstract class Identify : BuilidRequest
    {

		protected string Prefix { get { return "Identify/";} }
		
		protected override string RequestData
		{
			get
			{
				return Prefix + ParametrName;
			}
		}


		protected abstract string ParametrName { get; }


		public Identify() : base() { }
	}
}
