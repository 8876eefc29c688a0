namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// No explicit values, so each command's number is its position: galaxyEditPerson is 0 and
    /// SaikRefreshKeyPermissions is 26. Append new commands at the end.
    /// </summary>
    public enum CommandType
    {
        galaxyEditPerson,
        galaxyRefreshPerson,
        siemensRefreshPerson,
        siemensSetPinPerson,
        assaRefreshPersonnel,
        assaEditPersonnel,
        hartmannRefreshPerson,
        integraRemovePerson,
        integraRefreshPerson,
        integraEditPerson,
        integraCreatePerson,
        deviceUpdateConfiguration,
        doBackup,
        KaDeGetControllerLAN,
        dscNeoRefreshPerson,
        dscNeoEditPerson,
        kantechRestRefreshCards,
        caltetoAddKey,
        caltetoCancelKey,
        caltetoUpdateKey,
        caltetoRefreshPersons,
        SaikRefreshPersons,
        SaikRefreshEmployeeGroups,    
        SaikSaveEmployeeGroups,    
        SaikRefreshTimezones,    
        SaikSaveTimezones,    
        SaikRefreshKeyPermissions,    
    }
}
