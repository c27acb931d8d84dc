/*
 * Checks how the app reads its command-line flags by starting a separate example host for each
 * flag set and matching the text it prints. A run with --auto and a run without it show which
 * values the flags keep and which get replaced.
 */
using System.Diagnostics;

namespace KaimonoToExcel.Maui.Tests;

public class AppFlagsTests
{
    // App reads the process's own command line, so each case starts the example host with its flags.
    static string Start(params string[] args)
    {
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        foreach (var a in args) psi.ArgumentList.Add(a);
        using var p = Process.Start(psi)!;
        // All output is read before WaitForExit, so a child that fills the pipe cannot stall
        // waiting for the test to drain it.
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
        return output;
    }

    [Fact]
    public void FlagsAreReadAtStart()
    {
        // With --auto, the test expects the code YS to become the shop's display name, the
        // impossible date 2025/13/45 to show as 2025/10/01, and out.csv to be replaced by a fixed
        // path.
        var auto = Start("--auto", "--shop=YS", "--from=2025/13/45", "--to=2025/12/31", "--output=out.csv");
        Assert.Contains("page: KaimonoToExcel.Maui.MainPage", auto);
        Assert.Contains("IsAutoMode=True AutoShop=Yahoo!ショッピング AutoFromDate=2025/10/01 AutoToDate=2025/12/31", auto);
        Assert.Contains(@"AutoOutputPath=C:\Pelrira\snapshot_maui.csv IsNoClose=False", auto);

        // Without --auto, the shop name and output path are kept as given and both dates stay
        // empty.
        var plain = Start("--shop=MyShop", "--no-close", "--continue", "--output=out.csv");
        Assert.Contains("IsAutoMode=False AutoShop=MyShop AutoFromDate= AutoToDate=", plain);
        Assert.Contains("AutoOutputPath=out.csv IsNoClose=True IsContinueMode=True", plain);
    }
}
