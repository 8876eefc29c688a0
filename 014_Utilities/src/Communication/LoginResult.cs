/*
 * Outcomes of a login attempt, numbered 0 to 9 from Unknown to RestoringBackup.
 */
namespace Utilities.Communication
{
    public enum LoginResult
    {
        Unknown,
        BadLoginOrPassword,
        ConnectionError,
        ExceedLimitLicense,
        EncryptionConfigurationError,
        EncryptionKeyError,
        DifferentVersion,
        NotInitialized,
        Ok,
        RestoringBackup,
        // The names the client program uses for the same results.
        Success = Ok,
        BadLoginPassword = BadLoginOrPassword,
        CantConnectToServer = ConnectionError,
        TooManyClientsConnected = ExceedLimitLicense,
        ServerEncryptionIsNotExpected = EncryptionConfigurationError,
        DecryptError = EncryptionKeyError,
        ServerIsRestartingItsService = NotInitialized,
        ServerIsRestoringBackups = RestoringBackup
    }
}
