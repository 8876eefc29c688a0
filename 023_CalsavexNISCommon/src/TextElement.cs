/*
 * Text element that shows card information from access-control logs: the user picks information
 * fields, and each log from a matching reader replaces the text with those fields' values.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Translation;

    [Serializable]
    public class TextElement : TextElementBase<ACLog>, IReaders
    {
        protected List<Field> fields;

        #region Overrides
        protected override void SetCurrentText(ACLog log)
        {
            if (fields != null && log.CardInformation != null)
            {
                // The log's device id selects the reader; IntegraDoor readers and unknown devices
                // leave the text as it was.
                var objReader = Readers.FirstOrDefault(x => x.Id == log.DevId);
                if (objReader != null && !(objReader is IntegraDoor))
                {
                    currentText = "";
                    // Ids 0 to 9 are scanned in order, so fields with ids 3 and 0 yield
                    // CardInformation[0] then CardInformation[3], one per line.
                    for (int i = 0; i < 10; i++)
                        if (fields.Select(x => x.Id).Contains(i))
                            currentText += log.CardInformation[i] + "\n";
                }
            }
        }
        #endregion

        public List<Door> LReaders { get; set; }

        [XmlIgnore]
        public List<Door> PossibleReaders => ClientSide.ClientSide.Instance.CurrentAppObjects.OfType<Door>().Where(x => x.HasCardReadersWithCardInformation).ToList();

        [UserPropertyFields("InformationField")]
        public List<Field> LFields { get { if (fields == null) fields = new List<Field>(); return fields; } set => fields = value; }

        [XmlIgnore]
        public List<Field> PossibleFields
        {
            get
            {
                var _ListOfFields = new List<Field>();
                // Offers ten fields, ids 0 to 9, labelled 1 to 10 after the translated name.
                for (int i = 0; i < 10; i++) _ListOfFields.Add(new Field(i, dictionary.Instance["InformationField"] + " " + (i + 1).ToString()));
                return _ListOfFields;
            }
        }
    }
}
