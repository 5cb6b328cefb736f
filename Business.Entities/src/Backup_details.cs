/*
 * Holds one record of backup settings: the target directory and file name, the last backup and
 * compaction dates, the frequency, the compression and auto-backup flags, the restore file name
 * and the retention interval. Every property reads and writes through the inherited
 * GetValue/SetValue pair, keyed by a lambda that names the property.
 */
using LocalResources;
using System;
using System.ComponentModel.DataAnnotations;
using Dapper;

namespace Business.Entities.Entities {
    public class Backup_details : PropertyChangedNotification {
        /// <summary>
        /// Marked as the Dapper key and mapped to the column named rowid, so the stored column name
        /// differs from the property name.
        /// </summary>
        [Dapper.Key]
        [Column("rowid")]
        public int Id { get { return GetValue(() => Id); } set { SetValue(() => Id, value); } }
        /// <summary>
        /// StringLength caps backupdir at 150 characters and backupfile at 50; these caps are
        /// validation metadata and take effect only where the attributes are checked.
        /// </summary>
        [StringLength(150)]
        public string backupdir { get { return GetValue(() => backupdir); } set { SetValue(() => backupdir, value); } }
        public DateTime? lst_bkp_date { get { return GetValue(() => lst_bkp_date); } set { SetValue(() => lst_bkp_date, value); } }
        public DateTime? lst_compac_date { get { return GetValue(() => lst_compac_date); } set { SetValue(() => lst_compac_date, value); } }
        [StringLength(50)]
        public string backupfile { get { return GetValue(() => backupfile); } set { SetValue(() => backupfile, value); } }
        public float? Frequency { get { return GetValue(() => Frequency); } set { SetValue(() => Frequency, value); } }
        public bool? compresebackup { get { return GetValue(() => compresebackup); } set { SetValue(() => compresebackup, value); } }
        public bool? autobackup { get { return GetValue(() => autobackup); } set { SetValue(() => autobackup, value); } }
        public string restoreToFileName { get { return GetValue(() => restoreToFileName); } set { SetValue(() => restoreToFileName, value); } }
        public int retain_Interval { get { return GetValue(() => retain_Interval); } set { SetValue(() => retain_Interval, value); } }
    }
}
