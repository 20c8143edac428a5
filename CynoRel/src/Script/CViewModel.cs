/*
 * Runs a skin's C# model for one name. It compiles the model script and its extra script items
 * through the shared CSharpCompiler and keeps the object of the chosen class as Control. Error and
 * Types are read through CSharpCompiler.Instance(Name), so every CViewModel with the same name
 * sees the same compile result. SetScript only stores new source text, so a later Create is needed
 * before Types reflect it.
 */
namespace CynoRel.Script
{
    using TallaRio;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CViewModel : ICScript
    {
        #region Constructor

        /// <summary>
        /// Compiles without choosing a class, so Control stays null until GetControl or
        /// Create(true, ...) runs.
        /// </summary>
        private CViewModel(string name, SkinLayout skinLayout)
        {
            Name = name;

            ClassName = skinLayout.ClassName;

            Create(false, skinLayout.CSharpScript, skinLayout.CScriptItems.ToArray());
        }

        /// <summary>
        /// Compiles the given scripts and immediately creates the instance of className. Content
        /// and CScriptItems are left unset here.
        /// </summary>
        public CViewModel(string name, string className, params string[] cScripts)
        {
            Name = name;

            ClassName = className;

            Create(true, cScripts);
        }

        public CViewModel(SkinLayout skinLayout) : this(skinLayout.Name, skinLayout)
        {
        }
        #endregion

        #region Properties

        public string Name { get; private set; } = "Empty";

        public string ClassName { get; private set; }

        public string Content { get; private set; }

        /// <summary>
        /// Shared with every other CViewModel of the same Name, because it is stored on the
        /// per-name compiler.
        /// </summary>
        public string Error { get { return CSharpCompiler.Instance(Name).Error; } set { CSharpCompiler.Instance(Name).Error = value; } }

        public object Control { get; private set; }

        public CScriptItem[] CScriptItems { get; private set; }

        #endregion

        #region Method

        public void Create(bool selectControl, params string[] cScripts)
        {
            CSharpCompiler.Instance(Name).Create(cScripts);

            if (selectControl)
                SelectControl(ClassName);
        }

        /// <summary>
        /// The model script comes first, followed by each item's CScript in order, and all are
        /// compiled together into one assembly.
        /// </summary>
        public void Create(bool selectControl, string modelScript, CScriptItem[] cScriptItems)
        {
            Content = modelScript;

            CScriptItems = cScriptItems;

            var items = new List<string>();
            items.Add(Content);
            items.AddRange(CScriptItems.Select(x => x.CScript));

            Create(selectControl, items.ToArray());
        }

        /// <summary>
        /// With no name, the skin's class is selected (its first type if that is not compiled).
        /// </summary>
        public object GetControl(string typeName = null)
        {
            // Clears the shared compiler error, which also lets the indexer run again after an
            // earlier failure.
            Error = string.Empty;

            return SelectControl(typeName ?? ClassName);
        }

        public Dictionary<string, Type> Types
        {
            get
            {
                return CSharpCompiler.Instance(Name).Types;
            }
        }

        public void SetScript (string modelScript, CScriptItem[] cScriptItems)
        {
            Content = modelScript;

            CScriptItems = cScriptItems;
        }

        /// <summary>
        /// Hosting View
        /// </summary>
        private object SelectControl(string name)
        {
            //  Get first type only
            if (string.IsNullOrEmpty(name) || !Types.ContainsKey(name))
                ClassName = Types.Keys.FirstOrDefault();

            else
                ClassName = name;

            // A missing or unknown name falls back to the first compiled type, and ClassName is
            // set to whichever name was used. With no compiled types, ClassName and Control both
            // become null. Types must already be filled by Create.
            return Control = CSharpCompiler.Instance(Name)[ClassName];
        }

        /// <summary>
        /// Replaces Control with an outside object without compiling; ClassName is left as it was.
        /// </summary>
        public void SetViewModel(object model)
        {
            Control = model;
        }
        #endregion
    }
}
