using System.Windows;

namespace CynoRel.Editor
{
    /// <summary>
    /// A node of the skin editor's tree: a skin, or one of the types its script compiles to.
    /// </summary>
    public interface IScriptTreeNode
    {
        string Name { get; }

        string Error { get; }

        bool HasChanged { get; }

        SkinLayout SkinLayout { get; }

        CynoRel.Script.MVVMControl Control { get; }

        UIElement CreateWPF(string wpfScript);

        void SetScript(string modelScript, CScriptItem[] cScriptItems);

        UIElement CreateModel(bool update, string cScript, CScriptItem[] cScriptItems);
    }
}
