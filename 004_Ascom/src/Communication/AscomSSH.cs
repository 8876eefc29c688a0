/*
 * A password-authenticated SSH client built on SSHBase. Both constructors create a
 * PasswordConnectionInfo and forward its AuthenticationBanner and PasswordExpired events to this
 * class's public delegate fields; the second constructor also passes a keep-alive interval to
 * SSHBase.
 */
using Renci.SshNet;
using Renci.SshNet.Common;
using System;


namespace Ascom.Communication
{
    //Кастомный SSH для подключения к АСКОМу
    public class AscomSSH : SSHBase
    {

        public static readonly int DefaultAscomSSHPort = 2222;

        /// <summary>
        /// These are public delegate fields rather than events, so any code holding the object can
        /// invoke or replace them.
        /// </summary>
        public EventHandler<AuthenticationBannerEventArgs> OnAuthenticationBanner;
        public EventHandler<AuthenticationPasswordChangeEventArgs> OnPasswordExpired;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="ip">Указанный IP-адрес</param>
        /// <param name="port">Указанный порт</param>
        /// <param name="user">Логин пользователя</param>
        /// <param name="password">Пароль</param>
        public AscomSSH
            (
                string ip,
                int port,
                string user,
                string password
            ) : base(new PasswordConnectionInfo(
                    ip,
                    port,
                    user,
                    password
                    )
                )
        {
            ((PasswordConnectionInfo)ClientConnectionInfo).AuthenticationBanner += (sender, e) => OnAuthenticationBanner?.Invoke(sender, e);
            ((PasswordConnectionInfo)ClientConnectionInfo).PasswordExpired += (sender, e) => OnPasswordExpired?.Invoke(sender, e);
        }

        /// <summary>
        /// Same wiring as the first constructor, plus the keep-alive interval. The forwarding
        /// lambdas read the fields when the library raises its event, so handlers attached after
        /// construction still receive it.
        /// </summary>
        public AscomSSH
            (
            string ip,
            int port,
            string user,
            string password,
            TimeSpan keep
            ) : base
            (
                new PasswordConnectionInfo(
                    ip,
                    port,
                    user,
                    password
                    ),
                keep
            )

        {
            ((PasswordConnectionInfo)ClientConnectionInfo).AuthenticationBanner += (sender, e) => OnAuthenticationBanner?.Invoke(sender, e);
            ((PasswordConnectionInfo)ClientConnectionInfo).PasswordExpired += (sender, e) => OnPasswordExpired?.Invoke(sender, e);
        }
    }
}
