/*
 * Reads command-line switches once, when the app object is built, into static properties that
 * other code can query for an unattended run. It then builds the main window and restores its
 * saved size and position from Preferences. In auto mode, a missing or relative output path and
 * any missing date bound are filled with fixed defaults. The window geometry stored on Destroying
 * is checked against the main display at the next launch. If either the size or the position fails
 * that check, all four keys are cleared and the window fills the display.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace KaimonoToExcel.Maui;

public partial class App : Application
{
	public static bool IsAutoMode { get; private set; }
	public static string? AutoOutputPath { get; private set; }
	public static DateTime? AutoFromDate { get; private set; }
	public static DateTime? AutoToDate { get; private set; }
	public static string? AutoShop { get; private set; }
	public static bool IsNoClose { get; private set; }
	public static bool IsContinueMode { get; private set; }

	public App()
	{
		InitializeComponent();

		ParseCommandLineArgs();
	}

	private void ParseCommandLineArgs()
	{
		// The first element is normally the executable path; it matches no switch, so it is
		// skipped like any other unknown argument.
		var args = Environment.GetCommandLineArgs();
		// A repeated switch overwrites the earlier value, because the last occurrence is processed
		// last.
		foreach (var arg in args)
		{
			if (arg == "--auto")
			{
				IsAutoMode = true;
			}
			else if (arg == "--no-close")
			{
				IsNoClose = true;
			}
			else if (arg == "--continue")
			{
				IsContinueMode = true;
			}
			else if (arg.StartsWith("--output="))
			{
				AutoOutputPath = arg.Substring("--output=".Length);
			}
			else if (arg.StartsWith("--from="))
			{
				// An unparseable date leaves the property null, so auto mode later substitutes its
				// default bound.
				if (DateTime.TryParse(arg.Substring("--from=".Length), out var d)) AutoFromDate = d;
			}
			else if (arg.StartsWith("--to="))
			{
				if (DateTime.TryParse(arg.Substring("--to=".Length), out var d)) AutoToDate = d;
			}
			else if (arg.StartsWith("--shop="))
			{
				string raw = arg.Substring("--shop=".Length);
				// Aliases match case-insensitively, but an unknown value is kept as typed, so
				// --shop=Foo yields "Foo".
				switch (raw.ToLower())
				{
					case "yahoo":
					case "yahuoku":
					case "yafuoku":
					case "yahooauction": AutoShop = "ヤフオク"; break;
					case "yahooshopping":
					case "yahoos":
					case "ys": AutoShop = "Yahoo!ショッピング"; break;
					case "amazon": AutoShop = "Amazon"; break;
					case "ab":
					case "amazonbusiness":
					case "amazon-business":
					case "business": AutoShop = "Amazonビジネス"; break;
					case "rakuten": AutoShop = "楽天市場"; break;
					case "yodobashi":
					case "yodo": AutoShop = "ヨドバシ.com"; break;
					case "mercari": AutoShop = "メルカリ"; break;
					case "biccamera":
					case "bic": AutoShop = "ビックカメラ"; break;
					case "monotaro":
					case "monotarou": AutoShop = "モノタロウ"; break;
					case "tower":
					case "towerrecords": AutoShop = "タワーレコード"; break;
					case "aupay":
					case "wowma":
					case "aupaymarket": AutoShop = "au PAY マーケット"; break;
					case "rakuma":
					case "fril": AutoShop = "ラクマ"; break;
					case "qoo10": AutoShop = "Qoo10"; break;
					case "dshopping":
					case "d": AutoShop = "dショッピング"; break;
					case "ntt-x":
					case "nttxstore":
					case "nttx":
					case "ocn": AutoShop = "OCNオンラインショップ(NTT-X)"; break;
					default: AutoShop = raw; break;
				}
			}
		}

		// Defaults are filled only in auto mode; otherwise path and dates stay as given or null.
		if (IsAutoMode)
		{
			// if not provided or relative, default to a fixed absolute path
			if (string.IsNullOrEmpty(AutoOutputPath) || !System.IO.Path.IsPathRooted(AutoOutputPath))
			{
				// A relative value such as --output=out.csv is discarded, not resolved against the
				// working directory.
				AutoOutputPath = OperatingSystem.IsMacOS()
					? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Pelrira", "snapshot_maui.csv")
					: @"C:\Pelrira\snapshot_maui.csv";
			}
			if (!AutoFromDate.HasValue) AutoFromDate = new DateTime(2025, 10, 1);
			if (!AutoToDate.HasValue) AutoToDate = new DateTime(2026, 1, 31);
		}
	}
	protected override Window CreateWindow(IActivationState? activationState)
	{
		var window = new Window(new AppShell());

		// 保存済みのウィンドウサイズ・位置を取得
		double savedWidth = Microsoft.Maui.Storage.Preferences.Get("WindowWidth", 0.0);
		double savedHeight = Microsoft.Maui.Storage.Preferences.Get("WindowHeight", 0.0);
		// -9999 marks a position that was never saved; the validity check rejects anything at or
		// below -9000.
		double savedX = Microsoft.Maui.Storage.Preferences.Get("WindowX", -9999.0);
		double savedY = Microsoft.Maui.Storage.Preferences.Get("WindowY", -9999.0);

		// 現在のメインディスプレイサイズ取得
		var displayInfo = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo;
		// Dividing by Density gives the device-independent units that Window.Width uses, e.g. 3840
		// px at density 2.0 gives 1920.
		double displayWidth = displayInfo.Width / displayInfo.Density;
		double displayHeight = displayInfo.Height / displayInfo.Density;

		// サイズが画面より大きい、または極端に小さい（400x300未満）かチェック
		bool isValidSize = savedWidth >= 400 && savedHeight >= 300 &&
						   savedWidth <= displayWidth && savedHeight <= displayHeight;

		// 位置（座標）が画面内に収まっているかチェック（座標には -9999 といった無効値およびマイナス値を考慮）
		bool isValidPos = savedX > -9000 && savedY > -9000 &&
						  savedX >= 0 && savedY >= 0 &&
						  savedX < displayWidth - 100 && savedY < displayHeight - 100;

		// Size and position are applied independently here, but the fallback below overrides both
		// if either is invalid.
		if (isValidSize)
		{
			window.Width = savedWidth;
			window.Height = savedHeight;
		}

		if (isValidPos)
		{
			window.X = savedX;
			window.Y = savedY;
		}

		// サイズか位置のいずれか一方でも異常であれば、全ての保存値をクリアし、常に画面サイズいっぱいに最大化して表示する
		if (!isValidSize || !isValidPos)
		{
			Microsoft.Maui.Storage.Preferences.Remove("WindowWidth");
			Microsoft.Maui.Storage.Preferences.Remove("WindowHeight");
			Microsoft.Maui.Storage.Preferences.Remove("WindowX");
			Microsoft.Maui.Storage.Preferences.Remove("WindowY");

			// Height is reduced by the title bar so the framed window fits, e.g. 1080 − 48 = 1032
			// off Mac Catalyst.
			double titleBarHeight = OperatingSystem.IsMacCatalyst() ? 28 : 48;
			window.Width = displayWidth;
			window.Height = displayHeight - titleBarHeight;
			window.X = 0;
			window.Y = 0;
		}

		// ウィンドウが閉じられてアプリ終了する時にサイズと位置を保存
		window.Destroying += (s, e) =>
		{
			// A window smaller than 400x300 is not stored, which leaves the earlier or cleared
			// values in place.
			if (window.Width >= 400 && window.Height >= 300)
			{
				Microsoft.Maui.Storage.Preferences.Set("WindowWidth", window.Width);
				Microsoft.Maui.Storage.Preferences.Set("WindowHeight", window.Height);
				Microsoft.Maui.Storage.Preferences.Set("WindowX", window.X);
				Microsoft.Maui.Storage.Preferences.Set("WindowY", window.Y);
			}
		};

		return window;
	}
}
