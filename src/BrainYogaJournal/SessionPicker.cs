/*
 * Loads the window's XAML once and binds its named elements to fields, so the code-behind can
 * reach the layout root, the session list panel, the memo expander, its label and the memo text
 * box.
 */
#pragma warning disable 1591

namespace BrainYogaJournal {
	
	
	/// <summary>
	/// SessionPicker
	/// </summary>
	public partial class SessionPicker : System.Windows.Controls.ChildWindow {
		
		internal System.Windows.Controls.Grid LayoutRoot;
		
		internal System.Windows.Controls.StackPanel sessionStackPanel;
		
		internal System.Windows.Controls.Expander memoField;
		
		internal System.Windows.Controls.TextBlock expanderLabel;
		
		internal System.Windows.Controls.TextBox MemoText;
		
		private bool _contentLoaded;
		
		/// <summary>
		/// InitializeComponent
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public void InitializeComponent() {
			if (_contentLoaded) {
				return;
			}
			_contentLoaded = true;
			System.Windows.Application.LoadComponent(this, new System.Uri("/BrainYogaJournal;component/SessionPicker.xaml", System.UriKind.Relative));
			this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
			this.sessionStackPanel = ((System.Windows.Controls.StackPanel)(this.FindName("sessionStackPanel")));
			this.memoField = ((System.Windows.Controls.Expander)(this.FindName("memoField")));
			this.expanderLabel = ((System.Windows.Controls.TextBlock)(this.FindName("expanderLabel")));
			this.MemoText = ((System.Windows.Controls.TextBox)(this.FindName("MemoText")));
		}
	}
}

#pragma warning restore 1591
