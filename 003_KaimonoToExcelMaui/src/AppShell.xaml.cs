/*
 * Shell hosting the main window's pages, with content defined in XAML.
 */
using KaimonoToExcel.Maui;

namespace KaimonoToExcel.Maui;

public partial class AppShell : Shell
{
	public AppShell()
	{
		InitializeComponent();
	}
}
