// Stand-in for the DotNetNuke portal (a host program, not rebuilt): its users, their profile
// values and the user of the current request.
using System.Collections.Generic;
using System.Linq;

namespace DotNetNuke.Entities.Users
{
    public enum UserVisibilityMode
    {
        AllUsers,
        MembersOnly,
        AdminOnly,
    }

    public class UserProfile
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void SetProfileProperty(string propertyName, string propertyValue)
        {
            values[propertyName] = propertyValue;
        }

        public string GetPropertyValue(string propertyName)
        {
            string propertyValue;
            return values.TryGetValue(propertyName, out propertyValue) ? propertyValue : null;
        }
    }

    public class UserInfo
    {
        public UserInfo()
        {
            Profile = new UserProfile();
        }

        public int PortalID { get; set; }
        public int UserID { get; set; }
        public UserProfile Profile { get; private set; }
    }

    public class UserController
    {
        private static readonly List<UserInfo> users = new List<UserInfo>();
        private static UserInfo currentUser;

        public static void AddUser(UserInfo user)
        {
            users.Add(user);
        }

        public static UserInfo GetUserById(int portalId, int userId)
        {
            return users.SingleOrDefault(user => user.PortalID == portalId && user.UserID == userId);
        }

        public static void SetCurrentUserInfo(UserInfo user)
        {
            currentUser = user;
        }

        /// <summary>
        /// This stub gives null until a user is set, whereas the portal gives an empty UserInfo
        /// when the request has no signed-in user.
        /// </summary>
        public static UserInfo GetCurrentUserInfo()
        {
            return currentUser;
        }
    }
}
