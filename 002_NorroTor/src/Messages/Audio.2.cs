/*
 * Base for indexed audio parameter reads: each request uses the get-parameter function code and
 * the text "Audio/Get/" plus the subclass's parameter name.
 */
using NorroTor.Enums;
using XmlParser;

namespace NorroTor.Messages
{
    public abstract class Audio : Request
    {
        protected int IndexElem { get; }
        protected override string RequestData
        {
            get
            {
                return "Audio/Get/" + ParametrName;
            }
        }

        protected Audio() { FuctionCode = FuctionCode.GetParameterRequest; }


        protected Audio(int indexElem) : this()
        {
            IndexElem = indexElem;
        }
    }
}
