/*
 * Builds a tree of script editor nodes over a set of skin layouts. A singleton collection holds
 * one root per layout. Each root owns an MVVMControl built from its layout and has one child row
 * per type that the control's model exposes. Child rows forward creation and script calls to their
 * root's control, and report a change by comparing the layout's stored class name and scripts with
 * the control's current values. Create must be given a SkinLayouts before UpdateSkinLayouts is
 * called; UpdateSkinLayouts copies control state back into each changed layout and passes it to
 * SkinLayouts.SetItem.
 */
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace CynoRel.Editor
{
    public class ScriptCollection : List<ScriptTreeRootNode>
    {
        /// <summary>
        /// Private, so Instance is the only collection; it starts with one placeholder root, so the
        /// list is not empty before Create runs.
        /// </summary>
        private ScriptCollection()
        {
            this.Add(new ScriptTreeRootNode());
        }

        /// <summary>
        /// Replaces every root, including the placeholder, with one root per layout in
        /// skinLayouts.Data, and returns the same singleton. The static SkinLayouts is set first so
        /// that later write-backs go to this set.
        /// </summary>
        public ScriptCollection Create(SkinLayouts skinLayouts)
        {
            SkinLayouts = skinLayouts;
            Clear();
            foreach (var skin in SkinLayouts.Data)
            {
                Add(new ScriptTreeRootNode(skin));
            }
            return this;
        }

        public void UpdateSkinLayouts()
        {
            // Only roots with at least one changed row are written back; each root copies its
            // control state into its layout before that layout is passed to SetItem.
            foreach (var item in this.Where(x => x.HasChanged))
            {
                item.UpdateSkinLayout();
                SkinLayouts.SetItem(item.SkinLayout);
            }
        }

        public bool HasChanged
        {
            get
            {
                // Reads the static Instance rather than this; with a private constructor, both
                // refer to the same collection.
                var instance = Instance;
                if (instance == null)
                {
                    return false;
                }
                return instance.Any(x => x.HasChanged);
            }
        }

        /// <summary>
        /// The placeholder root has SkinLayout and Control left null, so calling UpdateSkinLayout
        /// or Name on it before Create fails with a null reference; HasChanged is false.
        /// </summary>
        public static ScriptCollection Instance { get; } = new ScriptCollection();

        public static SkinLayouts SkinLayouts { get; private set; }
    }

    public class ScriptTreeRootNode : ViewModel, IScriptTreeNode
    {
        /// <summary>
        /// Placeholder root with one empty child row. That child has no parent, so asking it for
        /// Control or Name throws; its HasChanged is false.
        /// </summary>
        public ScriptTreeRootNode()
        {
            Rows = new ObservableCollection<ScriptTreeNode>()
            {
                new ScriptTreeNode()
            };
        }

        /// <summary>
        /// Rows must exist before RefreshRows, because RefreshRows clears it and appends to it.
        /// </summary>
        public ScriptTreeRootNode(SkinLayout skinLayout)
        {
            SkinLayout = skinLayout;
            Control = new CynoRel.Script.MVVMControl(this.SkinLayout);
            Rows = new ObservableCollection<ScriptTreeNode>();
            RefreshRows();
        }

        /// <summary>
        /// Copies the control's class name, both scripts and a list copy of the CScript items into
        /// the layout, so the rows' HasChanged comparisons match again until the control changes.
        /// </summary>
        public void UpdateSkinLayout()
        {
            SkinLayout.ClassName = Control.Model.ClassName;
            SkinLayout.WPFScript = Control.WPFScript;
            SkinLayout.CSharpScript = Control.CScript;
            SkinLayout.CScriptItems = Control.Model.CScriptItems.ToList();
        }

        public UIElement CreateWPF(string wpfScript)
        {
            var view = Control.Create(wpfScript);
            // Rows are rebuilt only when the counts differ: 3 model types against 2 rows triggers
            // a rebuild, while equal counts keep the existing rows.
            if (Control.Model.Types.Count != Rows.Count)
            {
                RefreshRows();
            }
            return view;
        }

        public void SetScript(string modelScript, CScriptItem[] cScriptItems)
        {
            Control.SetScript(modelScript, cScriptItems);
        }

        public UIElement CreateModel(bool update, string cScript, CScriptItem[] cScriptItems)
        {
            // The model is rebuilt when update is true or the given C# script differs from the
            // control's current one; the same script with update false keeps the current model.
            if (update || Control.CScript != cScript)
            {
                Control.Model.Create(update, cScript, cScriptItems);
            }
            if (Control.Model.Types.Count != Rows.Count)
            {
                RefreshRows();
            }

            return Control.View;
        }

        private void RefreshRows()
        {
            // Refills the collection in place, one node per model type in the order of the
            // dictionary's values, each node pointing back to this root.
            Rows.Clear();
            foreach (Type type in Control.Model.Types.Values)
            {
                Rows.Add(new ScriptTreeNode(this, type));
            }
        }

        public bool HasChanged
        {
            get
            {
                var rows = Rows;
                if (rows == null)
                {
                    return false;
                }
                return rows.Any(x => x.HasChanged);
            }
        }

        public CynoRel.Script.MVVMControl Control { get; }

        public string Error
        {
            get { return Control.Error; }
        }

        public string Name
        {
            get { return SkinLayout.Name; }
        }

        public ObservableCollection<ScriptTreeNode> Rows
        {
            get { return GetValue<ObservableCollection<ScriptTreeNode>>("Rows"); }
            set { SetValue("Rows", value); }
        }

        public SkinLayout SkinLayout { get; }
    }

    public class ScriptTreeNode : ViewModel, IScriptTreeNode
    {
        /// <summary>
        /// Null for the placeholder row, which makes HasChanged false for it.
        /// </summary>
        private IScriptTreeNode _parent;
        private Type _type;

        public ScriptTreeNode()
        {
        }

        public ScriptTreeNode(IScriptTreeNode parent, Type type)
        {
            _parent = parent;
            _type = type;
        }

        public bool HasChanged
        {
            get
            {
                // The null check on _parent runs first, so Error and Control are reached only when
                // a parent exists. The row counts as changed only when there is no error, a layout
                // exists, and the class name, WPF script or C# script differs from the layout.
                return _parent != null && string.IsNullOrEmpty(Error) && _parent.SkinLayout != null &&
                    (_parent.SkinLayout.ClassName != Control.Model.ClassName || _parent.SkinLayout.WPFScript != Control.WPFScript ||
                    _parent.SkinLayout.CSharpScript != Control.CScript);
            }
        }

        public UIElement CreateWPF(string wpfScript)
        {
            return _parent.Control.Create(wpfScript);
        }

        public void SetScript(string modelScript, CScriptItem[] cScriptItems)
        {
            _parent.Control.SetScript(modelScript, cScriptItems);
        }

        public UIElement CreateModel(bool update, string cScript, CScriptItem[] cScriptItems)
        {
            // Looks up the model's control named after this row's type and discards the result,
            // then delegates to the root.
            Control.Model.GetControl(Name);
            return _parent.CreateModel(update, cScript, cScriptItems);
        }

        /// <summary>
        /// Every row of a root returns that root's control, so all of its rows share one model and
        /// one set of scripts.
        /// </summary>
        public CynoRel.Script.MVVMControl Control
        {
            get { return _parent.Control; }
        }

        public string Error
        {
            get { return _parent.Error; }
        }

        public string Name
        {
            get { return _type.Name; }
        }

        public SkinLayout SkinLayout
        {
            get { return _parent.SkinLayout; }
        }
    }
}
