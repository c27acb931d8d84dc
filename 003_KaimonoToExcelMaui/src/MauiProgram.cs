/*
 * Builds the MAUI app around App and registers one shared CacheProfileService, with a new
 * CacheManagerViewModel and CacheManagerPage made on each request.
 */
using KaimonoToExcel.Maui.Services;
using KaimonoToExcel.Maui.ViewModels;
using KaimonoToExcel.Maui.Views;

namespace KaimonoToExcel.Maui;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>();

		builder.Services.AddSingleton<CacheProfileService>();
		builder.Services.AddTransient<CacheManagerViewModel>();
		builder.Services.AddTransient<CacheManagerPage>();

		return builder.Build();
	}
}
