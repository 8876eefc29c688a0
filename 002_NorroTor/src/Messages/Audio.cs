/*
 * Abstract request that asks for an audio parameter. The request text is "Audio/" plus
 * ParametrName, so "Level" gives "Audio/Level", sent with the get-parameter function code.
 */
namespace NorroTor.Messages
{
    using NorroTor.Enums;
    using NorroTor.Interfaces;

    public abstract class Audio : BuilidRequest, IAmbientIndexElm
    {
        protected abstract string ParametrName { get; }

        protected string Prefix => "Audio/";

        protected override string RequestData => this.Prefix + this.ParametrName;

        public int IndexElem { get; set; }

        public Audio() : base()
        {
            this.FuctionCode = FuctionCode.GetParameterRequest;
        }

        public Audio(int indexElem) : this()
        {
            this.IndexElem = indexElem;
        }
    }
}
