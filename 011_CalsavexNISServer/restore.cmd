@echo off
rem Puts an unpacked backup in place. BackupEngine.loadBackup starts it once the backup is unpacked
rem and its configuration updated, with the unpacked folder and the server folder as its two
rem arguments (both end with a backslash). The service is stopped meanwhile, so the running server
rem cannot save over the files. Config, Panels and Audio are replaced, logs and reports added to,
rem and the visual elements become the set that loadBackup merged into VisualElementsCombined.
setlocal
set "BACKUP=%~1"
set "SERVER=%~2"
net stop TORLARENService
for %%D in (Config Panels Audio) do if exist "%SERVER%%%D" rmdir /S /Q "%SERVER%%%D"
xcopy "%BACKUP%*" "%SERVER%." /E /I /Y /Q
rmdir /S /Q "%SERVER%VisualElements"
move "%SERVER%VisualElementsCombined" "%SERVER%VisualElements"
net start TORLARENService
