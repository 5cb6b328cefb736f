/*
 * Describes one group row with a 40-character Group_Name and PRNT_GRP and a 1-character BS_GROUP,
 * all stored through the base class's GetValue and SetValue, plus a plain Id and an IsSelected
 * flag.
 */
using LocalResources;
using System.ComponentModel.DataAnnotations;
using Dapper;

namespace Business.Entities.Entities
{
    public class Heads_groups : PropertyChangedNotification
    {

        /// <summary>
        /// Id carries no key attribute here, unlike Heads.Id.
        /// </summary>
        public long Id { get; set; }

        [StringLength(40)]
        public string Group_Name
        {
            get => GetValue(() => Group_Name);
            set => SetValue(() => Group_Name, value);
        }
        [StringLength(40)]
        public string PRNT_GRP
        {
            get => GetValue(() => PRNT_GRP);
            set => SetValue(() => PRNT_GRP, value);
        }
        [StringLength(1)]
        public string BS_GROUP
        {
            get => GetValue(() => BS_GROUP);
            set => SetValue(() => BS_GROUP, value);
        }
        [System.ComponentModel.DataAnnotations.Editable(false)]
        public bool IsSelected
        {
            get => GetValue(() => IsSelected);
            set => SetValue(() => IsSelected, value);
        }
    }
}
