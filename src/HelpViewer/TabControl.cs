/*
 * Builds a bottom tab strip from plain labels: a TableLayoutPanel holds a non-wrapping
 * FlowLayoutPanel of item labels in row 0 and the active item's panel in row 1. Add styles each
 * label with DPI-scaled padding and, for non-separators, hover colours and a tooltip. A label
 * click calls the item's Click handler if one is set, and TabLabelClick swaps the panel in row 1
 * and recolours the old and new labels. BeginLayout and EndLayout bracket batched additions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// Tab-like item on the toolbar below
    /// </summary>
    public class HVTabControlItem
    {
        /// <summary>
        /// Item label, do not set directly, use Text
        /// </summary>
        public Label TabLabel = new Label();

        /// <summary>
        /// Item tooltip
        /// </summary>
        public String ToolTip;

        /// <summary>
        /// Item click handler
        /// </summary>
        public EventHandler Click;

        /// <summary>
        /// Tab panel
        /// </summary>
        public Control ChildControl;

        public HVTabControlItem()
        {
            TabLabel.AutoSize = true;
            TabLabel.Click += TabLabel_Click;
        }

        /// <summary>
        /// Forwards label clicks to Click only when a handler is attached, with the label as
        /// sender.
        /// </summary>
        void TabLabel_Click(object sender, EventArgs e)
        {
            if (Click != null)
                Click(sender, e);
        }

        /// <summary>
        /// Item label text
        /// </summary>
        public string Text
        {
            get { return TabLabel.Text; }
            set { TabLabel.Text = value; }
        }

        /// <summary>
        /// Is it a separator?
        /// </summary>
        public bool IsSeparator
        {
            // An item counts as a separator whenever its label text equals SeparatorText, so an
            // ordinary item whose text is "|" is treated as one.
            get { return SeparatorText == TabLabel.Text; }
            set
            {
                if (value == true)
                {
                    TabLabel.Text = SeparatorText;
                    TabLabel.ForeColor = SystemColors.ControlDark;
                }
                else
                    TabLabel.Text = "";
            }
        }

        /// <summary>
        /// Text for a separator
        /// </summary>
        public static string SeparatorText = "|";
    }


	/// <summary>
	/// Tab-like toolbar at the bottom of the window
	/// </summary>
	public class HVTabControl
	{
		public TableLayoutPanel TableLayoutPanel = new TableLayoutPanel();
		public FlowLayoutPanel FlowLayoutPanel = new FlowLayoutPanel();
		public ToolTip ToolTipProvider;

		/// <summary>
		/// fActiveTabLabel and fActiveControl are set together with fActiveTab in TabLabelClick;
		/// all three are null until the first call.
		/// </summary>
		HVTabControlItem fActiveTab;
		Control fActiveControl;   // = tab.ChildControl
		Label fActiveTabLabel;    // = tab.Tablabel

		HVMainForm fParentForm;

		readonly Color cHotTabLabelBackColor = SystemColors.GradientInactiveCaption;
		readonly Color cSelectedTabForeColor = SystemColors.Highlight;


		/// <param name="form">form.DeviceDpiRatio must be already set</param>		
		public HVTabControl(HVMainForm form)
		{
			this.fParentForm = form;
			this.FlowLayoutPanel.WrapContents = false;

			this.TableLayoutPanel.Dock = DockStyle.Fill;
			this.TableLayoutPanel.ColumnCount = 1;
			this.TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			this.TableLayoutPanel.Controls.Add(this.FlowLayoutPanel, 0, 0);
			this.TableLayoutPanel.Margin = new Padding( fParentForm.ToDpiInt(3) );
			this.TableLayoutPanel.RowCount = 2;
			this.TableLayoutPanel.RowStyles.Add(new RowStyle());
			this.TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			this.TableLayoutPanel.TabIndex = 0;

			this.FlowLayoutPanel.AutoSize = true;
			this.FlowLayoutPanel.Margin = new Padding(0);
			this.FlowLayoutPanel.TabIndex = 0;
		}


		public HVTabControlItem ActiveTab { get { return fActiveTab; } }


		public void TabLabelClick(HVTabControlItem tab)
		{
			// Clicking the active tab again does nothing, so its panel is not removed and added
			// back.
			if (fActiveTab == tab)
				return;

			// Drawing is suspended over the swap so the moment with no panel in row 1 is not
			// painted.
			HVControlHelper.SuspendDrawing(TableLayoutPanel);

			if (fActiveTabLabel != null) {
				// The previous label gets the form colours back, the same back colour MouseLeave
				// restores.
				fActiveTabLabel.BackColor = fParentForm.BackColor;
				fActiveTabLabel.ForeColor = fParentForm.ForeColor;
			}
			if (fActiveControl != null)
				this.TableLayoutPanel.Controls.Remove(fActiveControl);

			tab.TabLabel.BackColor = HVMainForm.GridBackColor;
			tab.TabLabel.ForeColor = cSelectedTabForeColor;

			// Only the active child panel stays in row 1: a hidden control keeps its own cell in
			// Mono's TableLayoutPanel, so the previous panel is taken out rather than hidden.
			this.TableLayoutPanel.Controls.Add(tab.ChildControl, 0, 1);
			tab.ChildControl.Visible = true;

			fActiveTab = tab;
			fActiveTabLabel = tab.TabLabel;
			fActiveControl = tab.ChildControl;

			HVControlHelper.ResumeDrawing(TableLayoutPanel);
		}

		public void Add(HVTabControlItem tab)
		{
			this.FlowLayoutPanel.Controls.Add(tab.TabLabel);

			// Separators get padding only: no hover handlers and no tooltip, and their
			// ChildControl is not touched, so it may be null.
			if (tab.IsSeparator)
			{
				InitTabLabel(tab.TabLabel, true);
			}
			else
			{
				InitTabLabel(tab.TabLabel);
				InitChildControl(tab.ChildControl);

				// A tooltip is set only if ToolTipProvider was assigned before Add; items added
				// earlier get none.
				if (ToolTipProvider != null)
					this.ToolTipProvider.SetToolTip(tab.TabLabel, tab.ToolTip);
			}
		}


		public void InitChildControl(Control control)
		{
			control.Margin = new Padding(0);
		}

		public void InitTabLabel(Label label, bool isSeparator = false)
		{
			label.Margin = new Padding(0);

			var paddingSeparator = new Padding(1, 3, 1, 1);
			var paddingLabel = new Padding(4, 3, 3, 1);

			Padding padding = isSeparator ? paddingSeparator : paddingLabel;
			// The base paddings in pixels are scaled by the form's DeviceDpiRatio, so labels keep
			// their proportions at higher DPI.
			label.Padding = HVHelperTools.MultiplyPadding(padding, this.fParentForm.DeviceDpiRatio);

			if (!isSeparator) {
				label.MouseEnter += TabLabel_MouseEnter;
				label.MouseLeave += TabLabel_MouseLeave;
			}
		}

		private void TabLabel_MouseEnter(object sender, EventArgs e)
		{
			// Hover highlighting skips the active label so its selected back colour stays.
			Label label = (Label)sender;
			if (label != fActiveTabLabel)
				label.BackColor = cHotTabLabelBackColor;
		}

		private void TabLabel_MouseLeave(object sender, EventArgs e)
		{
			Label label = (Label)sender;
			if (label != fActiveTabLabel)
				label.BackColor = this.fParentForm.BackColor;
		}

		public void BeginLayout(){
			this.TableLayoutPanel.SuspendLayout();
			this.FlowLayoutPanel.SuspendLayout();
		}

		public void EndLayout()
		{
			// Each panel resumes without an immediate layout and then lays out explicitly, table
			// first; this must follow a BeginLayout call.
			this.TableLayoutPanel.ResumeLayout(false);
			this.TableLayoutPanel.PerformLayout();
			this.FlowLayoutPanel.ResumeLayout(false);
			this.FlowLayoutPanel.PerformLayout();
		}
	}
}
