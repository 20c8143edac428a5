namespace CynoRel.Script
{
    /// <summary>
    /// A script and what it yields: the text, the object made from it and the last error.
    /// </summary>
    public interface IScript
    {
        string Content { get; }

        object Control { get; }

        string Error { get; }

        object GetControl(string name);
    }

    /// <summary>
    /// A compiled C# script whose Control is an instance of the class ClassName names.
    /// </summary>
    public interface ICScript : IScript
    {
        string ClassName { get; }
    }
}
