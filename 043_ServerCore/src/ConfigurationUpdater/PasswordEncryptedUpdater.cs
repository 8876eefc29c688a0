/*
 * Walks every application object loaded from the AppObjects configuration. For a fixed set of
 * server and panel types, it copies each object's stored password-like field into the matching
 * Decrypted property, then saves AppObjects back to the configuration directory. Each type gets
 * its own branch, keyed on its runtime type. IntegraEthn carries two fields (user code and
 * prefix), HartmannDataBase uses its sa fields, and AscomNismServer reads PasswordEncrypted.
 * Objects of any other type pass through untouched, and the update reports success only when the
 * save succeeds.
 */
using System;

using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    /// <summary>
    /// Domyslnie wszystkie hasla dla serwerów i rozstkadów sa 'szywrowane' symetrycznie
    /// Natomiast w cache są odszyfrowane. Jest to w pierwszej kolejnosci potrzebne przy odczytywaniu po stronie clienta
    /// i umozliwia kopiowanie hasel
    /// </summary>
    public class PasswordEncryptedUpdater : ConfigurationUpdaterBase
    {
        public PasswordEncryptedUpdater(string configuratonDirectory, string logDirectory) :
            base(configuratonDirectory, logDirectory, new Version(1, 15, 36, 1))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            var appobject = Load<AppObjects>();

            if (appobject != null)
            {
                // The type tests run in order and each branch ends with continue, so an object is
                // handled by the first type test it matches and by no later one.
                foreach (var item in appobject.LAppObjects)
                {
                    if (item is KantechRestServer)
                    {
                        string pass = (item as KantechRestServer).Pass;
                        // A null or empty stored value is skipped, which leaves DecryptedPassword
                        // as loaded instead of overwriting it with nothing; the same guard repeats
                        // in every branch below.
                        if (!String.IsNullOrEmpty(pass)) (item as KantechRestServer).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is AssaServer)
                    {
                        string pass = (item as AssaServer).Password;
                        if (!String.IsNullOrEmpty(pass)) (item as AssaServer).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is Galaxy)
                    {
                        string pass = (item as Galaxy).Password;
                        if (!String.IsNullOrEmpty(pass)) (item as Galaxy).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is KaDe)
                    {
                        string pass = (item as KaDe).Password;
                        if (!String.IsNullOrEmpty(pass)) (item as KaDe).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is KantechServer)
                    {
                        string pass = (item as KantechServer).Pass;
                        if (!String.IsNullOrEmpty(pass)) (item as KantechServer).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is Moxa)
                    {
                        string pass = (item as Moxa).Password;
                        if (!String.IsNullOrEmpty(pass)) (item as Moxa).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is AmbientServer)
                    {
                        string pass = (item as AmbientServer).Password;
                        if (!String.IsNullOrEmpty(pass)) (item as AmbientServer).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is QUASAREN)
                    {
                        string pass = (item as QUASAREN).Pass;
                        if (!String.IsNullOrEmpty(pass)) (item as QUASAREN).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is IntegraEthn)
                    {
                        // User code and prefix are checked separately, so an object with only a
                        // prefix still gets DecryptedPrefix set.
                        string pass = (item as IntegraEthn).UserCode;
                        if (!String.IsNullOrEmpty(pass)) (item as IntegraEthn).DecryptedUserCode = pass;

                        pass = (item as IntegraEthn).Prefix;
                        if (!String.IsNullOrEmpty(pass)) (item as IntegraEthn).DecryptedPrefix = pass;

                        continue;
                    }

                    if (item is HartmannDataBase)
                    {
                        // This type keeps its value in saPassword and writes saDecryptedPassword,
                        // unlike the Password/DecryptedPassword pair used by most branches.
                        string pass = (item as HartmannDataBase).saPassword;
                        if (!String.IsNullOrEmpty(pass)) (item as HartmannDataBase).saDecryptedPassword = pass;
                        continue;
                    }

                    if (item is Texecom)
                    {
                        string pass = (item as Texecom).UdlPassword;
                        if (!String.IsNullOrEmpty(pass)) (item as Texecom).DecryptedUdlPassword = pass;
                        continue;
                    }

                    if (item is TinyControlDevice)
                    {
                        string pass = (item as TinyControlDevice).Password;
                        if (!String.IsNullOrEmpty(pass)) (item as TinyControlDevice).DecryptedPassword = pass;
                        continue;
                    }

                    if (item is DSC)
                    {
                        string pass = (item as DSC).UserCode;
                        if (!String.IsNullOrEmpty(pass)) (item as DSC).DecryptedUserCode = pass;
                        continue;
                    }

                    if (item is DSCNEO)
                    {
                        string pass = (item as DSCNEO).UserCode;
                        if (!String.IsNullOrEmpty(pass)) (item as DSCNEO).DecryptedUserCode = pass;
                        continue;
                    }

                    if (item is AscomNismServer)
                    {
                        // Here the source is the PasswordEncrypted property rather than Pass or
                        // Password.
                        string pass = (item as AscomNismServer).PasswordEncrypted;
                        if (!String.IsNullOrEmpty(pass)) (item as AscomNismServer).DecryptedPassword = pass;
                        continue;
                    }

                }


                // The list is saved even when no object matched, so a configuration without any of
                // these types is still written and counts as updated when the save succeeds.
                bool saved = appobject.Save(ConfigurationDirectory);

                if (!saved)
                {
                    Log("PasswordEncryptedUpdater: Saving AppObjects FAILED");
                }

                return saved;
            }
            // Reached only when Load returned null; nothing is logged on this path.
            return false;
        }
    }


}
