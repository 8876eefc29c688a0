/*
 * Answers a login with its result and the kernel version; the longer constructor chains to the
 * short one and adds the license and the user with his group.
 */
using System;
using Utilities.Communication;
using DorsaTor.Essential;
namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class LoginAnswerPacket
    {
        public LoginResult LoginResult { get; private set; }
        public UserWithHisGroup UserWithHisGroup { get; private set; }
        public KeyPolicy License { get; private set; }
        /// <summary>
        ///     Torlaren Kernel Version Number
        /// </summary>
        public string Version { get; private set; }
        public LoginAnswerPacket(LoginResult loginResult)
        {
            LoginResult = loginResult;
            Version = Kernel.Version;
        }
        /// <summary>
        /// With only the short constructor, License and UserWithHisGroup stay null.
        /// </summary>
        public LoginAnswerPacket(KeyPolicy license, UserWithHisGroup userWithHisGroup, LoginResult loginResult) : this(loginResult)
        {
            this.License = license;
            this.UserWithHisGroup = userWithHisGroup;
        }
    }
}
