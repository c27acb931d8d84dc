@echo off
rem Clears the browser cache (FormSetting's clear button): once the program has ended, the
rem cache in use and its k2e.dll are kept aside as EBWebView.yyyyMMddhhmm / k2e.dll.yyyyMMddhhmm,
rem then the program starts again with a new, empty cache.
cd /d "%~dp0"
timeout /t 3 /nobreak > nul
set now=%time: =0%
set stamp=%date:~0,4%%date:~5,2%%date:~8,2%%now:~0,2%%now:~3,2%
move "KaimonoToExcel.exe.WebView2\EBWebView" "KaimonoToExcel.exe.WebView2\EBWebView.%stamp%"
if exist k2e.dll move k2e.dll "k2e.dll.%stamp%"
start "" KaimonoToExcel.exe
