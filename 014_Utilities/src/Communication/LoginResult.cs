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
        RestoringBackup
    }
}
