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
            string path2 = null;
            // Adds a separator only when one is missing.
            if (!path.EndsWith(@"\"))
            {
                path2 = path + @"\" + "x64_x86.zip";
            }
            else
            {
                path2 = path + "x64_x86.zip";
            }
            try
            {
                // Any failure is swallowed, including files that already exist, so extraction
                // stops partway without notice.
                ZipFile.ExtractToDirectory(path2, path);
            }
            catch
            {

            }
        }
    }
}
