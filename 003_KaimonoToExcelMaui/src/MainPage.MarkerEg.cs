/*
 * Adds to MainPage a private nested sealed partial type with an empty constructor, with listed
 * analyzer warnings suppressed.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using ClosedXML.Excel;
using HtmlAgilityPack;

namespace KaimonoToExcel.Maui;

#pragma warning disable CA1416, CA1416, MA0056, MA0160
public partial class MainPage : ContentPage
{
    private sealed partial class eg
    {
        /// <summary>
        /// Takes no arguments and runs no code.
        /// </summary>
        public eg()
        {
        }
    }
}
#pragma warning restore CA1416, CA1416, MA0056, MA0160
