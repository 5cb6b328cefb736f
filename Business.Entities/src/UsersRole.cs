/*
 * Links a role name and description to a user through UsersId, keyed by rowid. DisplayName and
 * IsSelected are marked Editable(false), and no property goes through SetValue.
 */
using Dapper;

namespace Business.Entities.Entities
{
    public class UsersRole : PropertyChangedNotification
    {
        [Key]
        public long rowid { get; set; }

        public long UsersId { get; set; }
        public string Role { get; set; }
        public string Description { get; set; }
        [Editable(false)]
        public string DisplayName { get; set; }

        [Editable(false)]
        public bool IsSelected { get; set; }
    }
}
