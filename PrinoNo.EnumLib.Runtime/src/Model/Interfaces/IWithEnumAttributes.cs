namespace PrinoNo.EnumLib.Runtime.Model.Interfaces
{
    /// <summary>
    /// Marks a component or holder whose fields carry enum attributes.
    /// </summary>
    public interface IWithEnumAttributes
    {
    }
}
