/*
 * Serializable record that ties a free-text description to a log entry by its id, with two
 * timestamps. The id is the entity key and the database never generates it, so the caller must
 * supply it, as the four-argument constructor does.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AdditionalLogInformation
    {
        public AdditionalLogInformation()
        {
        }

        public AdditionalLogInformation(long logId, DateTime registrationDate, string description, DateTime dateOfRegisterLog)
        {
            LogId = logId;
            RegisteredDate = registrationDate;
            Description = description;
            DateOfRegisterLog = dateOfRegisterLog;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int64 LogId { get; set; }
        public DateTime RegisteredDate { get; set; }
        public DateTime DateOfRegisterLog { get; set; }
        public string Description { get; set; }
    }
}
