// Stand-in for the Crosstales file browser plug-in (Crosstales.FB): on a machine without a native dialog, every dialog closes with no selection.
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

        // Returns an empty path: nothing was chosen.
        public string OpenSingleFile(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            return string.Empty;
        }
    }
}
