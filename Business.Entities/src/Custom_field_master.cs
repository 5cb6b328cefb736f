/*
 * Holds one custom field with a label, show and print flags and a value. Every property except Id
 * is read and written through the base class's GetValue and SetValue, keyed by a lambda naming the
 * property.
 */
using System;
using Dapper;
using LocalResources;

namespace Business.Entities.Entities
{
    public class Custom_field_master : PropertyChangedNotification
    {
        /// <summary>
        /// Id is a plain auto-property marked as the key, so assigning it bypasses SetValue.
        /// </summary>
        [Key]
        public Int64 Id { get; set; }
           
        public string label
        {
            get { return GetValue<string>(() => label); }
            set { SetValue(() => label, value); }
        }

        public bool show
        {
            get { return GetValue<bool>(() => show); }
            set { SetValue(() => show, value); }
        }

        public bool print
        {
            get { return GetValue<bool>(() => print); }
            set { SetValue(() => print, value); }
        }

        [Editable(false)]
        public string fldval
        {
            get { return GetValue<string>(() => fldval); }
            set { SetValue(() => fldval, value); }
        }
        
    }
}
