/*
 * Holds registration details as a plain record with auto-properties only, so nothing here goes
 * through GetValue/SetValue.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dapper;
namespace Business.Entities.Entities
{
    public class RegisterationInfo
    {
        /// <summary>
        /// Id maps to the column named rowid.
        /// </summary>
        [Column("rowid")]
        public long Id { get; set; }

        public DateTime RegisteredDate { get; set; }

        public string Serial { get; set; }

        public string KeyInfo { get; set; }

        public string Company { get; set; }

        public string AgentName { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public long SupportType { get; set; }

        public DateTime? TrialFromDate { get; set; }

        public long TrialDuration { get; set; }
    }

}
