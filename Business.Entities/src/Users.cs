/*
 * Models a user account with login data, culture, a soft-delete flag, last-modified data and a
 * list of roles. Scalar properties other than Id go through the base class's GetValue and
 * SetValue, keyed by a property lambda, while Id and Roles are plain auto-properties. Username,
 * Password and LocalCulture carry DataAnnotations Required checks, whose message comes from the
 * RequiredField entry in ErrorResources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using LocalResources;

namespace Business.Entities.Entities
{
    public class Users : PropertyChangedNotification
    {
        /// <summary>
        /// Roles starts as an empty list, so roles can be added to a new user without a null check.
        /// The public setter can still replace it with null.
        /// </summary>
        public Users()
        {
            Roles = new List<UsersRole>();
        }

        public long Id { get; set; }

        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Username
        {
            get { return GetValue<string>(() => Username); }
            set { SetValue(() => Username, value); }
        }

        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string Password
        {
            get { return GetValue<string>(() => Password); }
            set { SetValue(() => Password, value); }
        }

        public string Email
        {
            get { return GetValue<string>(() => Email); }
            set { SetValue(() => Email, value); }
        }

        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string LocalCulture
        {
            get { return GetValue<string>(() => LocalCulture); }
            set { SetValue(() => LocalCulture, value); }
        }

        /// <summary>
        /// The date is nullable, so a user with no recorded login holds null rather than a default
        /// DateTime.
        /// </summary>
        public DateTime? Last_login_date
        {
            get { return GetValue<DateTime?>(() => Last_login_date); }
            set { SetValue(() => Last_login_date, value); }
        }

        public bool IsDeleted
        {
            get { return GetValue<bool>(() => IsDeleted); }
            set { SetValue(() => IsDeleted, value); }
        }

        public long? modifiedBy
        {
            get { return GetValue<long?>(() => modifiedBy); }
            set { SetValue(() => modifiedBy, value); }
        }

        public DateTime? modifiedOn
        {
            get { return GetValue<DateTime?>(() => modifiedOn); }
            set { SetValue(() => modifiedOn, value); }
        }

        /// <summary>
        /// Sub Collection
        /// </summary>
        public List<UsersRole> Roles { get; set; }
    }
}
