using System.Linq;

namespace Utilities.Communication
{
    /// <summary>
    /// Members take consecutive values from zero, so the number sent for each code is its position
    /// in this list. Inserting, removing or reordering a member shifts every later value and breaks
    /// a client and server built from different copies; append new codes at the end.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Pinned to zero so the numbering of everything below starts from a known base.
        /// </summary>
        loginRequest = 0,
        loginAnswer,
        /// <summary>
        /// Download/Upload/Update file from/to server
        /// Download/Upload/Update file from/to client
        /// </summary>
        copyFile,
        getPanelsForUser,
        getServerComunicationPort,
        getServerInfo,
        getServerState,
        setServerState,

        getPanels,
        getGroupsWithUsers,
        saveGroupsWithUsers,
        getUsers,
        getConnectedUsers,
        setAlarmBarSortSettings,
        setAlarmBarFieldsVisibility,
        getAppObjects,
        getAppObjectsSortedByTree,
        getAppObject,
        getSchedules,
        getPersons,
        savePersons,
        savePanels,
        savePanel,
        saveAppObjects,
        saveSchedules,
        getSelectedLanguageName,
        getBitmap,
        removeFile,
        removeBackupFile,
        getBitmapsForDirectory,
        saveBitmap,
        saveAudio,
        saveBitmapImage,
        getAudioFile,
        savePhoto,

        getLogs,
        logs,

        getCards,
        deleteCard,
        addCard,
        modifyCard,
        getCard,
        getKantechRestCard,
        getCardTypeAccessGroup,
        deleteCardById,
        addKantechRestCard,
        modifyKantechRestCard,
        getKantechrestFriendlyError,
        saveCardFormat,
        getCardFormat,
        saveKantechRestCardFormat,
        getKantechRestCardFormat,
        getDirectorysListForVisualElement,
        actualiseAppObject,
        sequentiallyGetLogs,
        updateConfiguration,
        userWithHisGroup,
        logout,
        logoutAfterIdle,
        userIdleLock,
        /// <summary>
        /// These five share one line but still take five consecutive values, in the order written.
        /// </summary>
        getReportsPath, getBackupsPath, getDefaultReportsPath, getDefaultBackupsPath, setServerSettings,

        setCommand,
        askCommandState,
        stopCommand,
        getGalaxyPersonel,
        getSiemensPersonel,
        getHartmannPersonel,
        getSatelPersonel,
        getDscNeoPersonel,
        getAssaPersonnel,
        getCaltetoPersonel,
        saveModifiedCaltetoPersons,

        getFilters,
        saveFilter,

        getVirtualZoneCompositions,
        saveVirtualZoneCompositions,
        getStatusAllVirtualZone,

        getAppObjPriorities,
        saveAppObjPriorities,
        getNewIds,

        getLogIds,
        GetActionTriggers,
        saveActionTriggers,
        GetTriggers,
        saveTriggers,
        saveTriggersButton,

        getVariables,
        saveVariables,

        getPartFileFromServer,
        sendPartFileToServer,
        getUniqeNameFromTempFileFromserver,
        getPanel,
        getAppObjectLogsCache,
        changePassword,
        /// <summary>
        /// Zwraca listę ścieżek + nazwa pliku. Jest to tymczasowe rozwiązanie. Jest to plik, który zawiera nazwę modułu i jego pliki tymczasowe.
        /// Dla każdego modułu komputer ma się inaczej zachować
        /// </summary>
        getListReportsPath,
        getUpdateFiles,
        getListBackupsPath,

        saveEncryption,
        getEncryption,

        setSNMPSettings,
        getSNMPSettings,
        SNMPTrapReceiverConnect,
        SNMPTrapReceiverDisconnect,
        SNMPTrapReceiverIsActive,
        updateSNMPTrapBindings,
        updateTrapDevices,
        snmpGetBindings,

        getRange,
        GetCounterList,

        GetDeviceElements,
        SetDeviceElements,

        GetAccessAreas,
        SetAccessAreas,

        GetAccessGroups,
        SetAccessGroups,

        GetAccessCards,
        SetAccessCards,

        GetAccessHolders,
        SetAccessHolders,

        GetCardFormats,
        SetCardFormats,

        getServerDirectories,

        cardTypesForKantech,

        setKaDeControllerConfig,
        setKaDeControllerIP,
        getKaDeControllerLAN,

        startSetValbeBexElementsSettings,
        setInitializeValbeBexController,

        getUser,
        groupDevicesIds,
        allUsers,
        /*
         * CLIENT
         */
        File,
        GetSlidableBarTemplates,
        SaveSlidableBarTemplates,
        SetWeekSchedules,
        GetWeekSchedules,
        SetHolidaySchedules,
        GetHolidaySchedules,
        GetTimeFilters,
        SaveTimeFilters,

        /*
         * SERVER
         */
        alive,
        state,
        log,
        command,
        alarmCommit, 
        damageCommit, 
        alarmCommitByDeviceID,
        reaction,
        //Edycja urządzenia
        newDevice,
        delDevice,
        changeDevice,
        licence,
        changeLanguage,
        actualiseDevices,
        valueChanged,
        panelsHasChanged,
        panelHasChangedOnSave,
        currentAppObjects,
        appObjectsSaved,
        sleeperAction,
        actionTrigger,
        setReadOnlyMode,
        virtualZoneChange,
        updateVirtualZoneComposition,
        updateLogsPriorities,
        variableChange,
        /// <summary>
        /// Takes its own distinct value; it is not an alias of getCards and must be handled
        /// separately wherever codes are switched on.
        /// </summary>
        getCards2,
        passwordExpired,
        updateLoggedUser,
        callRequest,
        troubleStatus,
        getVideoViewAndDivision,
        saveVideoViewAndDivision,
        updateVideoViewAndDivision,
        logoutDueToLicenseLimitExceeded,
        logoutDuePasswordChange,
        getStartupMonitorParameters, 
        readyToReceive,
        updatePolonRegisterInput,
        setStateControls, 
        setElementStates,
        setElementStateByZone,
        setElementStateByItSelf, 
        updatePolonCommit,
        updatePolonCommitOrErase,
        changeLayerNb,
        updatePolonErase,
        downloadPolon6000Configuration, 
        AskForPolon6000DownloadConfiguration,
        changeOpacity,
        gotTriggerDetails,
        triggersChange,
        getLogCategories,
        getSystemCategoryBaseEvents,
        saveModifiedKantechRestPersons,
        removeBitmapDeviceFolder,
        UpdateBitmapImage,
        saveLicenseNumber,
        getHardwareIdNumber,
        removeAudio,
        getBitmapsForDirectoryFromDefault,
        MeasureChange,
        /*
        * HARTMANN ZALOGOWANY PERSONEL
        */
        GetSaikPersonnel,
        SetSaikPersonnel,
        SetSaikKeyPermissions,
    }
}
