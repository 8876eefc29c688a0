/*
 * Registry that maps a status type number to its description class and answers text lookups for a
 * type and code. A lazily created shared instance gets the three standard descriptions registered
 * in its constructor. Each type number may be registered only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace CalreVan.Response
{
    // Can be used to be a single instance class in the DI context.
    public class ResponseStatusCodeDescription
    {
        public ResponseStatusCodeDescription()
        {
            ClearAll();
            Init();
        }

        private static ResponseStatusCodeDescription inst;
        private List<StatusTypeDescriptionBase> statusTypeList = new List<StatusTypeDescriptionBase>();

        public static ResponseStatusCodeDescription Instance
        {
            get
            {
                if (inst == null)
                    inst = new ResponseStatusCodeDescription();
                return inst;
            }
        }

        public void Init()
        {
            // Calling Init again on the same instance throws, since each of these types is already
            // registered.
            AddStatusDescription(new AcceptanceStatusTypeDescription());
            AddStatusDescription(new AvailabilityStatusTypeDescription());
            AddStatusDescription(new DeliveryStatusTypeDescription());
        }

        public void ClearAll()
        {
            if (statusTypeList != null)
                statusTypeList.Clear();
        }

        public void AddStatusDescription(StatusTypeDescriptionBase type)
        {
            if (statusTypeList == null)
            {
                statusTypeList = new List<StatusTypeDescriptionBase>();
            }

            // Duplicates are detected by Type alone, so a second class with Type 2 is rejected.
            if (statusTypeList.Any(x => x.Type == type.Type))
            {
                throw new Exception("Curret status type description already exists. Type:" + type.Type);
            }

            statusTypeList.Add(type);
        }

        public string GetErrorDescription(int type, int nb)
        {
            string errorDescription = "";
            var item = statusTypeList.FirstOrDefault(x => x.Type == type);

            if (item != null)
            {
                errorDescription = item.GetErrorTextByNumber(nb);
            }
            else
            {
                // Unregistered types, e.g. 7, yield "Unknown error", which ResponseStatus.Desc
                // treats as generic.
                errorDescription = "Unknown error";
            }

            return errorDescription;
        }
    }
}
