@echo off
rem Switches the browser cache (FormSetting's change button): %1 is the chosen kept cache folder,
rem %2 its k2e file. Once the program has ended, the cache in use is kept aside as in MoveCache.bat,
rem the chosen one takes its place, then the program starts again.
cd /d "%~dp0"
timeout /t 3 /nobreak > nul
set folder=%~1
set folder=%folder:/=\%
set now=%time: =0%
set stamp=%date:~0,4%%date:~5,2%%date:~8,2%%now:~0,2%%now:~3,2%
move "KaimonoToExcel.exe.WebView2\EBWebView" "KaimonoToExcel.exe.WebView2\EBWebView.%stamp%"
if exist k2e.dll move k2e.dll "k2e.dll.%stamp%"
move "%folder%" "KaimonoToExcel.exe.WebView2\EBWebView"
if exist "%~2" move "%~2" k2e.dll
start "" KaimonoToExcel.exe
