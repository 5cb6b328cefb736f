/*
 * Holds one report layout: a name, an int type and permission, a stored file and a draft file as
 * byte arrays, a file name and a draft flag, plus audit fields.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A printable report layout, stored in the file or named as an embedded resource.
    /// </summary>
    public class Reports_Info : PropertyChangedNotification
    {
        public long Id { get; set; }
        public string name { get { return GetValue(() => name); } set { SetValue(() => name, value); } }
        public int report_type { get { return GetValue(() => report_type); } set { SetValue(() => report_type, value); } }
        public int? permission { get { return GetValue(() => permission); } set { SetValue(() => permission, value); } }
        /// <summary>
        /// Byte arrays are kept by reference in the value store, so changing an array's contents in
        /// place raises no PropertyChanged, and only assigning a new array does.
        /// </summary>
        public byte[] file { get { return GetValue(() => file); } set { SetValue(() => file, value); } }
        public byte[] draft_file { get { return GetValue(() => draft_file); } set { SetValue(() => draft_file, value); } }
        public string filename { get { return GetValue(() => filename); } set { SetValue(() => filename, value); } }
        public bool? is_draft { get { return GetValue(() => is_draft); } set { SetValue(() => is_draft, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
    }
}
