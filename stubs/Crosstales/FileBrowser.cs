// Stand-in for the Crosstales file browser plug-in (Crosstales.FB): the dialog is the console, whose input is the
// start's input: it asks for a path and reads the next input line; an empty line or the end of input chooses nothing.
using System;
using System.IO;
using System.Linq;

namespace Crosstales.FB
{
    public class ExtensionFilter
    {
        public readonly string Name;
        public readonly string[] Extensions;

        public ExtensionFilter(string name, params string[] extensions)
        {
            Name = name;
            Extensions = extensions;
        }
    }

    public class FileBrowser
    {
        public static FileBrowser Instance { get; } = new FileBrowser();

        // The full path of the file typed, or an empty path: nothing was chosen.
        public string OpenSingleFile(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            string filters = string.Join("; ", extensions.Select(e => e.Name + " (" + string.Join(", ", e.Extensions) + ")"));
            Console.Write("[file dialog] " + title + " [" + filters + "]: a file's path (empty: none)\n> ");
            string path = Console.ReadLine()?.Trim();
            return string.IsNullOrEmpty(path) ? string.Empty : Path.GetFullPath(path);
        }
    }
}
