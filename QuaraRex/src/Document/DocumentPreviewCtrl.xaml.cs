/*
 * Code-behind for a user control whose visual layout comes entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;

namespace QuaraRex.Document
{
    /// <summary>
    /// 印刷イメージとしてのプレビューコントロール
    /// </summary>
    public partial class DocumentPreviewCtrl : UserControl
    {
        public DocumentPreviewCtrl()
        {
            // Loads the XAML-defined content; until this runs, named elements from the markup
            // remain null.
            this.InitializeComponent();
        }
    }
}
