// Does the host's part headless: builds the app the way a platform head does and shows what it made.
using KaimonoToExcel.Maui;

var mauiApp = MauiProgram.CreateMauiApp();
var app = (App)mauiApp.Services.GetRequiredService<IApplication>();
var shell = new AppShell();
var page = shell.CurrentItem.CurrentItem.CurrentItem.ContentTemplate.CreateContent();

Console.WriteLine($"app: {app.GetType().FullName}, shell: {shell.Title}, page: {page.GetType().FullName}");
Console.WriteLine($"IsAutoMode={App.IsAutoMode} AutoShop={App.AutoShop} AutoFromDate={App.AutoFromDate:yyyy/MM/dd} AutoToDate={App.AutoToDate:yyyy/MM/dd}");
Console.WriteLine($"AutoOutputPath={App.AutoOutputPath} IsNoClose={App.IsNoClose} IsContinueMode={App.IsContinueMode}");
