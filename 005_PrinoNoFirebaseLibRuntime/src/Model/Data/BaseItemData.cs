namespace PrinoNo.FirebaseLib.Runtime.Model.Data
{
    /// <summary>
    /// Root items keep an empty Path; every child path is its parent's path plus one slash and a
    /// name.
    /// </summary>
    public abstract class BaseItemData
    {
        public string Path { get; private set; } = string.Empty;

        private const string FormatPath = "{0}/{1}";

        protected static void InitPathFor(BaseItemData child,
                                          string name,
                                          BaseItemData parent)
        {
            var parentPath = parent.Path;
            // An empty parent path yields the bare name, avoiding a leading slash: "users" then
            // "users/7".
            var path = parentPath.Length > 0
                           ? string.Format(FormatPath, parentPath, name)
                           : name;
            child.Path = path;
        }
    }
}
