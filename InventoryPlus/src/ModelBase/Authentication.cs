/*
 * Holds the signed-in user on a principal and checks credentials. CustomPrincipal starts
 * anonymous: the empty name makes IsAuthenticated false and the empty role list makes every
 * IsInRole false, until code sets Identity to a user's CustomIdentity. AuthenticationService loads
 * the non-deleted users with their roles into a static list on its first call. It matches name and
 * password against that list and throws when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus;

namespace ModelBase.Bases
{
    /// <summary>
    /// The signed-in user of the thread; before a sign-in it holds an AnonymousIdentity.
    /// </summary>
    public class CustomIdentity : IIdentity
    {
        public CustomIdentity(long id, string name, string email, string localCulture, DateTime loginTime, List<UsersRole> roles)
        {
            Id = id;
            Name = name;
            Email = email;
            LocalCulture = localCulture;
            LoginTime = loginTime;
            Roles = roles;
        }

        public long Id { get; private set; }
        public string Name { get; private set; }
        public string Email { get; private set; }
        public string LocalCulture { get; private set; }
        public DateTime LoginTime { get; private set; }
        public List<UsersRole> Roles { get; private set; }

        public string AuthenticationType { get { return "InventoryPlus"; } }

        /// <summary>
        /// Whether the identity is authenticated depends only on Name being non-empty, not on Id or
        /// roles.
        /// </summary>
        public bool IsAuthenticated { get { return !string.IsNullOrEmpty(Name); } }
    }

    public class AnonymousIdentity : CustomIdentity
    {
        public AnonymousIdentity() : base(0, string.Empty, string.Empty, "en-US", DateTime.MinValue, new List<UsersRole>())
        {
        }
    }

    public class CustomPrincipal : IPrincipal
    {
        public CustomPrincipal()
        {
            Identity = new AnonymousIdentity();
        }

        public CustomIdentity Identity { get; set; }

        IIdentity IPrincipal.Identity { get { return Identity; } }

        public bool IsInRole(string role)
        {
            // Role names must match exactly, including case.
            return Identity.Roles.Any(s => s.Role == role);
        }
    }

    public interface IAuthenticationService
    {
        Users AuthenticateUser(string username, string password);
    }

    /// <summary>
    /// Checks a name and password against the users of the open company file that are not
    /// deleted. The users and their roles are read once, until ResetUsers.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// This list is static, so every AuthenticationService instance shares one list, and
        /// ResetUsers on any instance clears it for all.
        /// </summary>
        private static List<Users> _users;

        public Users AuthenticateUser(string username, string password)
        {
            if (_users == null)
            {
                var conn = DBHelper.Instance.DbConnection;
                _users = conn.GetList<Users>(new { IsDeleted = false }).ToList();
                // Runs one roles query per user, and only on the first load.
                _users.ForEach(s => s.Roles = conn.GetList<UsersRole>(new { UsersId = s.Id }).ToList());
            }
            // The username matches regardless of case, but the password must match exactly; if two
            // users match, the first in list order wins.
            var user = _users.FirstOrDefault(s => string.Equals(s.Username, username, StringComparison.OrdinalIgnoreCase) && s.Password == password);
            if (user == null)
                throw new UnauthorizedAccessException("Access denied. Please provide valid credentials.");
            return user;
        }

        public void ResetUsers()
        {
            // The next AuthenticateUser reads the users again, picking up any users added, removed
            // or changed since.
            _users = null;
        }
    }
}
