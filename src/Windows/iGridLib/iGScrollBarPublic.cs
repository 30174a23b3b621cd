using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The vertical or horizontal scroll bar of a grid, as the grid's VScrollBar and HScrollBar
    /// properties expose it.
    /// </summary>
    public class iGScrollBar
    {
        private readonly iGrid fGrid;
        private readonly bool fVertical;

        internal iGScrollBar(iGrid grid, bool vertical)
        {
            fGrid = grid;
            fVertical = vertical;
        }

        private iGScrollBarBase Bar
        {
            get
            {
                if (fVertical)
                    return fGrid.fVScrollBar;
                return fGrid.fHScrollBar;
            }
        }

        /// <summary>
        /// The buttons shown at the ends of the scroll bar.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public iGScrollBarCustomButtonCollection CustomButtons
        {
            get
            {
                return Bar.CustomButtons;
            }
        }

        /// <summary>
        /// Determines whether the scroll bar can be used; a disabled bar also stops the grid
        /// from scrolling in its direction.
        /// </summary>
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return Bar.Enabled;
            }
            set
            {
                Bar.Enabled = value;
            }
        }

        /// <summary>
        /// The distance in pixels the grid scrolls when an arrow of the scroll bar is clicked.
        /// </summary>
        public int SmallChange
        {
            get
            {
                return Bar.SmallChange;
            }
            set
            {
                Bar.SmallChange = value;
            }
        }

        /// <summary>
        /// Determines when the scroll bar is shown.
        /// </summary>
        [DefaultValue(iGScrollBarVisibility.OnDemand)]
        public iGScrollBarVisibility Visibility
        {
            get
            {
                return fVertical ? fGrid.fVScrollBarVisibility : fGrid.fHScrollBarVisibility;
            }
            set
            {
                if (Visibility == value)
                    return;
                if (fVertical)
                    fGrid.fVScrollBarVisibility = value;
                else
                    fGrid.fHScrollBarVisibility = value;
                fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        [Browsable(false)]
        public int Width
        {
            get
            {
                return Bar.Width;
            }
        }
    }

    /// <summary>
    /// The settings shared by the vertical and horizontal scroll bars of a grid.
    /// </summary>
    public class iGScrollBarSettings
    {
        public static readonly Color cDefaultBackColor = Color.Empty;
        public static readonly Color cDefaultForeColor = Color.Empty;

        private readonly iGrid fGrid;
        private ImageList fImageList;

        internal iGScrollBarSettings(iGrid grid)
        {
            fGrid = grid;
        }

        private void InvalidateBars()
        {
            fGrid.fVScrollBar.Invalidate();
            fGrid.fHScrollBar.Invalidate();
        }

        /// <summary>
        /// Determines whether the scroll bars use the Windows visual styles if they are available.
        /// </summary>
        [DefaultValue(true)]
        public bool UseXPStyles
        {
            get
            {
                return fGrid.fVScrollBar.fControlPaintStyle.UseXPStyles;
            }
            set
            {
                fGrid.fVScrollBar.fControlPaintStyle.UseXPStyles = value;
                fGrid.fHScrollBar.fControlPaintStyle.UseXPStyles = value;
                InvalidateBars();
            }
        }

        [DefaultValue(iGControlPaintAppearance.Style3D)]
        public iGControlPaintAppearance Appearance
        {
            get
            {
                return fGrid.fVScrollBar.fControlPaintStyle.Appearance;
            }
            set
            {
                fGrid.fVScrollBar.fControlPaintStyle.Appearance = value;
                fGrid.fHScrollBar.fControlPaintStyle.Appearance = value;
                InvalidateBars();
            }
        }

        /// <summary>
        /// The background color of the scroll bars; Color.Empty takes the system color.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return fGrid.fVScrollBar.fControlPaintStyle.ControlsBackColor;
            }
            set
            {
                fGrid.fVScrollBar.fControlPaintStyle.ControlsBackColor = value;
                fGrid.fHScrollBar.fControlPaintStyle.ControlsBackColor = value;
                InvalidateBars();
            }
        }

        /// <summary>
        /// The color of the arrows and icons on the scroll bars; Color.Empty takes the system color.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                return fGrid.fVScrollBar.fControlPaintStyle.ControlsForeColor;
            }
            set
            {
                fGrid.fVScrollBar.fControlPaintStyle.ControlsForeColor = value;
                fGrid.fHScrollBar.fControlPaintStyle.ControlsForeColor = value;
                InvalidateBars();
            }
        }

        /// <summary>
        /// The images the custom buttons show through their ImageIndex.
        /// </summary>
        [DefaultValue(null)]
        public ImageList ImageList
        {
            get
            {
                return fImageList;
            }
            set
            {
                fImageList = value;
                fGrid.fVScrollBar.fImageList = value;
                fGrid.fHScrollBar.fImageList = value;
                InvalidateBars();
            }
        }

        /// <summary>
        /// The opacity of the scroll bars, from 0 to 1; below 1 the cells show through them.
        /// </summary>
        [DefaultValue(1.0)]
        public double Opacity
        {
            get
            {
                return fGrid.ScrollBarOpacity;
            }
            set
            {
                fGrid.ScrollBarOpacity = value;
            }
        }
    }

    /// <summary>
    /// A button at an end of a grid scroll bar. Clicking it performs its Action, if any, and
    /// raises the grid's CustomButtonClick event of that bar.
    /// </summary>
    public class iGScrollBarCustomButton
    {
        internal iGScrollBarCustomButtonCollection fOwner;
        private iGScrollBarCustomButtonAlign fAlign;
        private iGActions fAction = iGActions.None;
        private int fImageIndex = -1;
        private string fToolTipText;

        internal iGScrollBarCustomButton(iGScrollBarCustomButtonAlign align, iGActions action, string toolTipText)
        {
            fAlign = align;
            fAction = action;
            fToolTipText = toolTipText;
        }

        private void OnChanged()
        {
            if (fOwner != null)
                fOwner.OnChanged();
        }

        /// <summary>The end of the bar the button sits at.</summary>
        public iGScrollBarCustomButtonAlign Align
        {
            get
            {
                return fAlign;
            }
            set
            {
                fAlign = value;
                OnChanged();
            }
        }

        /// <summary>The grid action performed on a click; iGActions.None for none.</summary>
        public iGActions Action
        {
            get
            {
                return fAction;
            }
            set
            {
                fAction = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The index of the image in the scroll bars' ImageList; -1 draws the action's icon.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return fImageIndex;
            }
            set
            {
                fImageIndex = value;
                OnChanged();
            }
        }

        public string ToolTipText
        {
            get
            {
                return fToolTipText;
            }
            set
            {
                fToolTipText = value;
            }
        }
    }

    /// <summary>
    /// The custom buttons of a grid scroll bar, in the order they are drawn from each end.
    /// </summary>
    public class iGScrollBarCustomButtonCollection
    {
        private readonly iGScrollBarBase fScrollBar;
        private readonly ArrayList fItems = new ArrayList();

        internal iGScrollBarCustomButtonCollection(iGScrollBarBase scrollBar)
        {
            fScrollBar = scrollBar;
        }

        internal void OnChanged()
        {
            fScrollBar.OnCustomButtonsChanged();
        }

        public int Count
        {
            get
            {
                return fItems.Count;
            }
        }

        public iGScrollBarCustomButton this[int index]
        {
            get
            {
                return (iGScrollBarCustomButton)fItems[index];
            }
        }

        public iGScrollBarCustomButton Add(iGScrollBarCustomButtonAlign align, iGActions action, string toolTipText)
        {
            iGScrollBarCustomButton button = new iGScrollBarCustomButton(align, action, toolTipText);
            button.fOwner = this;
            fItems.Add(button);
            OnChanged();
            return button;
        }

        public void Clear()
        {
            foreach (iGScrollBarCustomButton button in fItems)
                button.fOwner = null;
            fItems.Clear();
            OnChanged();
        }
    }
}
