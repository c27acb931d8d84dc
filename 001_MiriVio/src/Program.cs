using System;
using System.IO.Compression;

namespace MiriVio
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 1) return;
            string path = args[0];
            // Quote characters are removed anywhere in the argument, since a quote is not valid
            // inside a Windows path.
            path = path.Replace("\"", "");
            string zipPath;
            // Adds a separator only when one is missing.
            if (!path.EndsWith(@"\"))
            {
                zipPath = path + @"\" + "x64_x86.zip";
            }
            else
            {
                zipPath = path + "x64_x86.zip";
            }
            try
            {
                ZipFile.ExtractToDirectory(zipPath, path);
            }
            catch (Exception ex)
            {
                // A missing archive, a file that already exists or a full disk ends the
                // extraction: the message and the exit code tell of it.
                Console.Error.WriteLine(ex.Message);
                Environment.ExitCode = 1;
            }
        }
    }
}
