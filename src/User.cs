/*
 * Holds one user's name, role, active status and password as plain strings. The constructors set
 * the name and role, and optionally the active status, which is a string rather than a bool.
 */
namespace ValmeZo
{
    class User
    {
        public string UserName { get; set; }
        public string UserRole { get; set; }
        public string UserIsActive { get; set; }
        public string Password { get; set; }

        #region class default constructor
        public User()
        { }
        #endregion


        #region constructors

        public User(string userName, string RoleName)
        {
            UserName = userName;
            UserRole = RoleName;
        }

        public User(string userName, string RoleName, string isActive)
        {
            UserName = userName;
            UserRole = RoleName;
            UserIsActive = isActive;
        }
        #endregion        
        #region methodes
        /// <summary>
        /// Overwrites both UserName and Password on this instance only and stores nothing
        /// elsewhere.
        /// </summary>
        public void ChangePW(string userName, string passWord)
        {
            UserName = userName;
            Password = passWord;
        }
        #endregion        
    }
}
