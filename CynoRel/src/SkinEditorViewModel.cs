/*
 * Backs the skin editor window. It lists the database's skins as tree nodes, puts the selected
 * skin's markup and C# script up for editing, and shows a preview of it. Property changes go
 * through NotifyPropertyChanged: selecting a skin copies its scripts into the editable properties,
 * and editing WPFScript or CScript rebuilds or stores that part. Commands add and remove skins,
 * add images, and run the skin in a separate dialog. OnIdle refreshes their enabled state and ties
 * Apply to ScriptCollection's change flag.
 */
using NNPrinter;
using CynoRel.DataTables;
using CynoRel.Editor;
using CynoRel.Script;
using TallaRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using DatabaseInterface;

namespace CynoRel
{
    public class SkinEditorViewModel : WindowViewModel
    {
        #region ViewModel 

        public SkinEditorViewModel()
            : base()
        {
            // The preview area stays hidden until ShowPageSizes is switched on.
            ShowPrintPreview = Visibility.Hidden;

            PageSizeSource = new ObservableCollection<PageSize>(PageLayout.Collection);

            AddImageCommand = new Command(AddImageCommandExecute, AddImageCommandCanExecute);

            AddSkinCommand = new Command(AddSkinCommandExecute, AddSkinCommandCanExecute);

            RemoveSkinCommand = new Command(RemoveSkinCommandExecute, RemoveSkinCommandCanExecute);

            RunCommand = new Command(RunCommandExecute, RunCommandCanExecute);
        }

        /// <summary>
        /// Returns early until the skin list is loaded and scripts exist, so the commands keep
        /// their last enabled state until then.
        /// </summary>
        protected override void OnIdle(object sender, EventArgs e)
        {
            base.OnIdle(sender, e);

            if (PageLayoutList == null)
                return;

            if (ScriptCollection.Instance == null || ScriptCollection.Instance.Count == 0)
                return;


            // Apply is enabled only while ScriptCollection reports unsaved changes.
            base.ApplyData = ScriptCollection.Instance.HasChanged;

            AddSkinCommand.RaiseCanExecute();

            AddImageCommand.RaiseCanExecute();

            RemoveSkinCommand.RaiseCanExecute();

            RunCommand.RaiseCanExecute();


        }

        protected override void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            base.OnWindowLoaded(sender, e);

            // Created before PageLayoutItem is set, because the PageLayoutItem case in
            // NotifyPropertyChanged calls DataTableContext.UpdateView.
            DataTableContext = new DataTableCtrlModel();

            var firstSkin = DatabaseFactory.Model<SkinLayouts>().Data.FirstOrDefault();

            // Set while PageLayoutList is still null, so NotifyPropertyChanged ignores it and no
            // view is shown yet.
            PageSizeItem = PageSizeSource.FirstOrDefault(x => x.Page == PageLayout.A4s);

            PropertyCollection.SelectionChanged += OnSelectionChanged;

            // With no skins the list stays null, so NotifyPropertyChanged ignores every later
            // change.
            if (firstSkin== null)
                return;

            PageLayoutList = new ObservableCollection<ScriptTreeRootNode>(ScriptCollection.Instance.Create(DatabaseFactory.Model<SkinLayouts>()));

            PageLayoutItem = PageLayoutList.FirstOrDefault();
        }

        protected override void OnWindowClosed(object sender, EventArgs e)
        {
            base.OnWindowClosed(sender, e);

            // Unsubscribes so a closed editor no longer receives selection events.
            PropertyCollection.SelectionChanged -= OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, PropertyEventArgs e)
        {
            if (PageLayoutItem == null) return;

            if (e.Value is DataTableCtrlModel || e.Value is TabItemViewModel)
            {
                // Recompiles the model from the current CScript and script items, creating the
                // instance when any items exist. The table view is refreshed only if the result
                // shows without error, and selecting a tab item also writes the skin layout back.
                if (ShowSelectedView(PageLayoutItem.CreateModel(CViewModels.CScriptItems.Length > 0, CScript, CViewModels.CScriptItems.ToArray())))
                {
                    DataTableContext.UpdateView();

                    if (e.Value is TabItemViewModel)
                        ScriptCollection.SkinLayouts.SetItem(PageLayoutItem.SkinLayout);
                }
            }
        }

        protected override void NotifyPropertyChanged(string info)
        {
            base.NotifyPropertyChanged(info);

            // Changes before a skin list exists are passed to the base only. An exception in any
            // case below is swallowed, and ErrorMsg takes the node's Error instead.
            if (PageLayoutList == null) return;

            try
            {
                switch (info)
                {
                    case "PageLayoutItem":
                        // CViewModels is set before CScript because the CScript case reads
                        // CViewModels.CScriptItems.
                        CViewModels = PageLayoutItem.Control.Model;

                        CScript = PageLayoutItem.Control.Model.Content;

                        WPFScript = PageLayoutItem.Control.Content;

                        ClassName = PageLayoutItem.Control.Model.ClassName;

                        ImageList = new ObservableCollection<ImageItem>(PageLayoutItem.SkinLayout.ImageItems);

                        DataTableContext.UpdateView(PageLayoutItem);
                        break;

                    case "ShowPageSizes":
                        // ShowSelectedView chooses its target from ShowPrintPreview, so the view
                        // is shown again to move it between the preview and the Controls list.
                        ShowPrintPreview = ShowPageSizes ? Visibility.Visible : Visibility.Hidden;

                        ShowSelectedView(PageLayoutItem.Control.View);
                        break;

                    case "PageSizeItem":
                        PageSize = PageSizeItem.Page;

                            if (PageLayoutItem != null)
                                ShowSelectedView(PageLayoutItem.Control.View);
                        break;

                    case "WPFScript":
                        // Rebuilds the element from the edited markup and shows it.
                        ShowSelectedView(PageLayoutItem.CreateWPF(WPFScript));
                        break;

                    case "CScript":
                        // Only stores the script on the node; compiling happens on Run or when a
                        // table or tab item is selected.
                        PageLayoutItem.SetScript(CScript, CViewModels.CScriptItems.ToArray());
                        break;

                    case "Lines":
                        var lineNumbers  = string.Empty;
                        for (int i = 0; i < Lines; i++)
                        {
                            lineNumbers += string.Format("{0}\n", i);
                        }
                        LineNumbers = lineNumbers;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception )
            {
                ErrorMsg = PageLayoutItem?.Error;
            }
        }

        protected override bool ApplyCanExecute(object parameter)
        {
            return ApplyData;
        }

        protected override void ApplyExecute(object parameter)
        {
            // Writes the skin layouts first, then runs the base Apply.
            ScriptCollection.Instance.UpdateSkinLayouts();

            base.ApplyExecute(parameter);
        }

        protected override bool CloseCanExecute(object parameter)
        {
            return base.CloseCanExecute(parameter);
        }

        public override void CloseExecute(object parameter)
        {
            base.CloseExecute(parameter);
        }

        protected override void CancelExecute(object parameter)
        {
            // Closes without writing changes; it does nothing if there is no window.
            Win?.Close();
        }

        #endregion

        #region Properties -> List PageSize

        public  int Lines { get { return GetValue<int>(); } set { SetValue(value); }  }

        public  string LineNumbers { get { return Getstring(); } set { SetValue(value); } }

        public bool ShowPageSizes
        {
            get { return GetValue<bool>(); }
            set
            {
                SetValue(value);
            }
        }

        public Visibility ShowPrintPreview
        {
            get { return GetValue<Visibility>(); }
            set
            {
                SetValue(value);
            }
        }

        public ObservableCollection<PageSize> PageSizeSource { get; private set; }

        public PageSize PageSizeItem { get { return GetValue<PageSize>(); } set { SetValue(value); } }

        public PageLayout PageSize { get { return GetValue<PageLayout>(); } set { SetValue(value); } }
       
        #endregion

        #region Properties -> List Pages

        public ObservableCollection<ScriptTreeRootNode> PageLayoutList { get { return GetValue< ObservableCollection<ScriptTreeRootNode>>(); } set { SetValue(value); } }

        public IScriptTreeNode PageLayoutItem { get { return GetValue<IScriptTreeNode>(); } set { SetValue(value); } }
        
        public int PageLayoutIndex { get { return GetValue<int>(); } set { SetValue(value); } }

        #endregion

        #region  Properties -> Edit Script

        public string ErrorMsg { get { return Getstring(); } set { SetValue(value); } }

        public string WPFScript { get { return Getstring(); } set { SetValue(value); } }

        public string CScript { get { return Getstring(); } set { SetValue(value); } }

        public string ClassName { get { return Getstring(); } set { SetValue(value); } }        

        public ObservableCollection<UIElement> Controls { get { return GetValue<ObservableCollection<UIElement>>(); } set { SetValue(value); } }

        public UIElement SelectedControl { get { return GetValue<UIElement>(); } set { SetValue(value); } }

        public DataTableCtrlModel DataTableContext { get { return GetValue<DataTableCtrlModel>(); } set { SetValue(value); } }

        #endregion

        #region Properties -> View and ViewModel

        public CViewModel CViewModels { get { return GetValue<CViewModel>(); } set { SetValue(value); } }



        #endregion

        #region Properties -> Images

        public ObservableCollection<ImageItem> ImageList { get { return GetValue<ObservableCollection<ImageItem>>(); } set { SetValue(value); } }
        
        public Command AddImageCommand { get; set; }

        /// <summary>
        /// An image is added to the selected skin, so one must be selected.
        /// </summary>
        public bool AddImageCommandCanExecute(object parameter)
        {
            return PageLayoutItem != null;
        }

        public void AddImageCommandExecute(object parameter)
        {

            var dlg = new AddImageView ();
            dlg.Owner = Application.Current.MainWindow;
            if (dlg.ShowDialog() == true)
            {
                // The image is saved right away, and ImageList is replaced with a new collection
                // so the binding sees the added item.
                PageLayoutItem.SkinLayout.ImageItems.Add(new ImageItem(dlg.DataModel.ImageName, dlg.DataModel.SelectedImage));

                ScriptCollection.SkinLayouts.SetItem(PageLayoutItem.SkinLayout);

                ImageList = new ObservableCollection<ImageItem>(PageLayoutItem.SkinLayout.ImageItems);

                    }

        }
        #endregion

        #region Properties -> AddSkin

        public Command AddSkinCommand { get; set; }

        public bool AddSkinCommandCanExecute(object parameter)
        {
            return true;
        }

        public void AddSkinCommandExecute(object parameter)
        {
            AddScriptView dlg = new AddScriptView();

            dlg.Owner = Application.Current.MainWindow;

            if (dlg.ShowDialog() == true)
            {
                // Rebuilds the whole list from the database and selects the skin whose name
                // matches the dialog's. If none matches, PageLayoutItem becomes null.
                PageLayoutList = new ObservableCollection<ScriptTreeRootNode>(ScriptCollection.Instance.Create(DatabaseFactory.Model<SkinLayouts>()));

                PageLayoutItem = PageLayoutList.FirstOrDefault(x => x.Name == dlg.DataModel.Name);
            }


        }
        #endregion

        #region Properties -> RemoveSkin

        public Command RemoveSkinCommand { get; set; }

        public bool RemoveSkinCommandCanExecute(object parameter)
        {
            // Needs at least two skins, so removal never empties the list. A null list compares as
            // false.
            return PageLayoutList?.Count > 1;
        }

        /// <summary>
        /// Deletes the selected skin's row, then rebuilds the list from the database, as a new skin
        /// does, and selects the first skin.
        /// </summary>
        public void RemoveSkinCommandExecute(object parameter)
        {
            ScriptCollection.SkinLayouts.DeleteItem(PageLayoutItem.SkinLayout.ID);

            PageLayoutList = new ObservableCollection<ScriptTreeRootNode>(ScriptCollection.Instance.Create(ScriptCollection.SkinLayouts));

            PageLayoutItem = PageLayoutList.FirstOrDefault();
        }
        #endregion

        #region Properties -> Run

        public Command RunCommand { get; set; }

        public bool RunCommandCanExecute(object parameter)
        {
            return true;
        }
        public void RunCommandExecute(object parameter)
        {
            // Exceptions are appended to ErrorMsg instead of reaching the UI.
            IgnoreExceptions(ShowView);
        }

        public void IgnoreExceptions(Action act)
        {
            try
            {
                act();
            }
            catch (Exception ex)
            {
                ErrorMsg = ErrorMsg + "\n" + ex.Message;
            }
        }

        void ShowView()
        {
            // Recompiles with the edited CScript and the node's stored items and creates the class
            // instance; a compile failure shows up in PageLayoutItem.Error.
            PageLayoutItem.Control.Model.Create(true, CScript, PageLayoutItem.Control.Model.CScriptItems);

            if (string.IsNullOrEmpty(PageLayoutItem.Error))
            {
                // The constructor parses the edited markup once and swallows any error. GetControl
                // below parses it again and binds it to the new model object.
                var wpfView = new WPFView(WPFScript);

                var model = new ShowSkinViewModel();

                var win = new ShowSkinView();
                win.DataContext = model;
                win.Owner = Application.Current.MainWindow;

                model.UpdateView(wpfView.GetControl(WPFScript, PageLayoutItem.Control.Model));

                win.ShowDialog();

                // After the dialog closes, the editor preview is rebuilt. If it shows no error and
                // changes are pending, Apply runs and saves them.
                if (ShowSelectedView(PageLayoutItem.CreateModel(true, CScript, CViewModels.CScriptItems.ToArray())) && ApplyData)
                {
                    ApplyExecute(null);

                    return;
                }
            }
            else
                ErrorMsg = PageLayoutItem.Error;

        }

        /// <summary>
        /// Shows the control in the preview when that is visible, otherwise as the only item in
        /// Controls. ErrorMsg is replaced by the node's Error, or empty if there is none, and the
        /// method returns true when ErrorMsg ends up empty.
        /// </summary>
        private bool ShowSelectedView (UIElement  control)
        {
            try
            {
                if (ShowPrintPreview == Visibility.Visible)
                    SelectedControl = control;
                else
                    Controls = new ObservableCollection<UIElement>(new UIElement[] { control });

                ErrorMsg = PageLayoutItem?.Error ?? string.Empty;
            }
            catch (Exception )
            {
                ErrorMsg = ErrorMsg + "\n" + PageLayoutItem?.Error ;
            }

            return string.IsNullOrEmpty(ErrorMsg);
        }

        #endregion
    }
}
