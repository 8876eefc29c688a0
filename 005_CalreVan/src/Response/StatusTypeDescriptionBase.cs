/*
 * Base for status descriptions: Type is fixed at construction and is the key the registry matches
 * against ResponseStatus.StatusType.
 */
namespace CalreVan.Response
{
    public abstract class StatusTypeDescriptionBase
    {
        public StatusTypeDescriptionBase(int type)
        {
            Type = type;
        }

        public int Type { get; private set; }

        public abstract string GetErrorTextByNumber(int nb);
    }
}
