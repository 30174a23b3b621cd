/*
 * Defines the argument objects that the grid control passes to its event handlers. Each one
 * derives from EventArgs; the text-box mouse one goes through MouseEventArgs. Data enters only
 * through the constructor. Values a handler may only read sit in readonly fields. Values a handler
 * may change (DoDefault, Result, Text, colors, fonts, sizes and so on) have setters, so whatever
 * the last handler stores is what the raiser finds on the same object once the handlers return.
 * Apart from dereferencing the mouse arguments in the text-box mouse class, no constructor checks
 * its arguments, so nulls, negatives and out-of-range indexes pass through unchanged.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    // Column indexes in these event args are the public ones (the grid passes its internal
    // index less one).

    public class iGCellMouseEnterLeaveEventArgs : EventArgs
    {
        /// <summary>
        /// The three fields are readonly and are assigned only in the constructor, so a handler
        /// sees the values the raiser chose and cannot change them. Bounds is a Rectangle, which is
        /// a struct, so the getter returns a copy. Calling e.Bounds.Inflate(2, 2) changes only that
        /// copy, and the next read of Bounds gives the original rectangle again.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Rectangle fBounds;

        /// <summary>
        /// This is a plain field-by-field copy with no derived values. Because the fields are
        /// readonly, this constructor is the only place they can be set.
        /// </summary>
        public iGCellMouseEnterLeaveEventArgs(int rowIndex, int colIndex, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }
    }

    public class iGCellMouseMoveEventArgs : EventArgs
    {
        /// <summary>
        /// To the enter/leave data this adds the pressed buttons, the pointer position and an
        /// element control value. There is no modifier-key field and no writable member, so a
        /// handler of this object can only observe.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// MouseButtons is a flags enumeration, so more than one button can be set at once. Test a
        /// single button with (Button &amp; MouseButtons.Left) != 0 rather than Button ==
        /// MouseButtons.Left; the equality test fails when left and right are both down.
        /// </summary>
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        /// <summary>
        /// Point is a struct like Rectangle, so MousePos is returned by value. The class does not
        /// check that this point lies inside Bounds; both are kept exactly as passed.
        /// </summary>
        private readonly Point fMousePos;
        /// <summary>
        /// Stored and returned unchanged; nothing in the class reads or branches on it.
        /// </summary>
        private readonly iGElemControl fElemControl;

        public iGCellMouseMoveEventArgs(int rowIndex, int colIndex, MouseButtons button, Rectangle bounds, Point mousePos, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }
    }

    public class iGCellMouseDownEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the same pointer data as the move arguments plus the modifier keys, and adds a
        /// writable DoDefault that starts true. Writing false leaves that value on the object for
        /// whoever reads DoDefault after the handlers have run. If no handler touches it, it stays
        /// true.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        /// <summary>
        /// Keys packs the modifiers into its high bits as flags. Check one with (ModifierKeys &amp;
        /// Keys.Control) == Keys.Control. For example, with Shift and Control both held, a plain
        /// equality test against Keys.Control is false while the masked test is true.
        /// </summary>
        private readonly Keys fModifierKeys;
        private readonly iGElemControl fElemControl;
        /// <summary>
        /// Initialized here rather than in the constructor, so every instance starts true whatever
        /// arguments were passed. With several handlers attached, each sees the value the previous
        /// one left and the last write wins.
        /// </summary>
        private bool fDoDefault = true;

        public iGCellMouseDownEventArgs(int rowIndex, int colIndex, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            // A plain setter: writing it raises nothing and changes no other field. The value
            // matters only to code that reads DoDefault after the handlers return.
            set { fDoDefault = value; }
        }
    }

    public class iGCellMouseUpEventArgs : EventArgs
    {
        /// <summary>
        /// Field for field the same layout as the mouse-down arguments, with DoDefault also
        /// defaulting to true. The two classes share no base type, so a member added to one is not
        /// added to the other.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;
        private readonly iGElemControl fElemControl;
        /// <summary>
        /// Same starting value as the mouse-down flag. The objects are separate instances, so a
        /// false written during mouse-down is not carried into this one.
        /// </summary>
        private bool fDoDefault = true;

        public iGCellMouseUpEventArgs(int rowIndex, int colIndex, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCellClickEventArgs : EventArgs
    {
        /// <summary>
        /// Compared with the mouse-down arguments, this keeps the cell, its rectangle, the modifier
        /// keys and the element control but has no button and no pointer position. A click handler
        /// cannot tell from this object alone which button was used or where inside Bounds the
        /// pointer was.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Rectangle fBounds;
        private readonly Keys fModifierKeys;
        private readonly iGElemControl fElemControl;
        /// <summary>
        /// Starts true, so leaving it alone keeps whatever default behaviour reads this flag; only
        /// an explicit false changes the outcome.
        /// </summary>
        private bool fDoDefault = true;

        public iGCellClickEventArgs(int rowIndex, int colIndex, Rectangle bounds, Keys modifierKeys, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fBounds = bounds;
            fModifierKeys = modifierKeys;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCellDoubleClickEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the click arguments, this drops the modifier keys. A handler that needs them can
        /// query the static Control.ModifierKeys while it runs; that reflects the keyboard at that
        /// moment, not necessarily when the second click happened.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Rectangle fBounds;
        private readonly iGElemControl fElemControl;
        /// <summary>
        /// Starts true, as in the single-click arguments, and only a handler's write changes it.
        /// </summary>
        private bool fDoDefault = true;

        public iGCellDoubleClickEventArgs(int rowIndex, int colIndex, Rectangle bounds, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fBounds = bounds;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGEllipsisButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Only the cell coordinates, both readonly. With no writable member, nothing a handler
        /// does can be passed back through this object.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;

        public iGEllipsisButtonClickEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }

    public class iGStartDragCellEventArgs : EventArgs
    {
        /// <summary>
        /// Reports where a drag began: cell, button, pointer position and modifier keys. There is
        /// no rectangle, element control or DoDefault, so a handler can read the start of the drag
        /// but has no field here to stop it.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly MouseButtons fButton;
        /// <summary>
        /// The position is stored with no rectangle beside it, so it cannot be related to the
        /// cell's bounds from this object alone.
        /// </summary>
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;

        public iGStartDragCellEventArgs(int rowIndex, int colIndex, MouseButtons button, Point mousePos, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fButton = button;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }
    }

    public class iGSelectionStartEndChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the two corner cells of a range plus DoDefault starting true. Nothing orders the
        /// pair, so a start of (5, 2) and an end of (1, 0) are stored as is. A handler that needs
        /// the top-left corner should take Math.Min of the two row indexes and of the two column
        /// indexes, giving (1, 0) here.
        /// </summary>
        private readonly int fStartRowIndex;
        private readonly int fStartColIndex;
        private readonly int fEndRowIndex;
        private readonly int fEndColIndex;
        /// <summary>
        /// The only writable member; the four corner indexes stay as constructed.
        /// </summary>
        private bool fDoDefault = true;

        public iGSelectionStartEndChangeEventArgs(int startRowIndex, int startColIndex, int endRowIndex, int endColIndex)
        {
            fStartRowIndex = startRowIndex;
            fStartColIndex = startColIndex;
            fEndRowIndex = endRowIndex;
            fEndColIndex = endColIndex;
        }

        public int StartRowIndex
        {
            get { return fStartRowIndex; }
        }

        public int StartColIndex
        {
            get { return fStartColIndex; }
        }

        public int EndRowIndex
        {
            get { return fEndRowIndex; }
        }

        public int EndColIndex
        {
            get { return fEndColIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGSelectionChangingEventArgs : EventArgs
    {
        /// <summary>
        /// Same four indexes as the start/end change arguments, but every field is readonly and
        /// there is no DoDefault. A handler can observe the range passed in but has no field to
        /// veto or alter it.
        /// </summary>
        private readonly int fStartRowIndex;
        private readonly int fStartColIndex;
        private readonly int fEndRowIndex;
        private readonly int fEndColIndex;

        public iGSelectionChangingEventArgs(int startRowIndex, int startColIndex, int endRowIndex, int endColIndex)
        {
            fStartRowIndex = startRowIndex;
            fStartColIndex = startColIndex;
            fEndRowIndex = endRowIndex;
            fEndColIndex = endColIndex;
        }

        public int StartRowIndex
        {
            get { return fStartRowIndex; }
        }

        public int StartColIndex
        {
            get { return fStartColIndex; }
        }

        public int EndRowIndex
        {
            get { return fEndRowIndex; }
        }

        public int EndColIndex
        {
            get { return fEndColIndex; }
        }
    }

    public class iGColHdrMouseEnterLeaveEventArgs : EventArgs
    {
        /// <summary>
        /// Column header counterpart of the cell enter/leave arguments. It keeps a row index as
        /// well as a column index, and adds a Kind value. All four fields are readonly.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// Stored and returned as given; nothing in the class branches on it, so telling kinds
        /// apart is left entirely to the handler.
        /// </summary>
        private readonly iGColHdrKind fKind;
        private readonly Rectangle fBounds;

        public iGColHdrMouseEnterLeaveEventArgs(int rowIndex, int colIndex, iGColHdrKind kind, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGColHdrKind Kind
        {
            get { return fKind; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }
    }

    public class iGColHdrMouseMoveEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the cell move arguments, this header version also carries the modifier keys. It
        /// still has no writable member, so a handler of this object can only read.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGColHdrKind fKind;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;
        private readonly iGElemControl fElemControl;

        public iGColHdrMouseMoveEventArgs(int rowIndex, int colIndex, iGColHdrKind kind, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGColHdrKind Kind
        {
            get { return fKind; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }
    }

    public class iGColHdrMouseDownEventArgs : EventArgs
    {
        /// <summary>
        /// Of the column header mouse arguments, only this one and the click arguments have a
        /// DoDefault. The enter/leave, move, up and double-click arguments have none.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGColHdrKind fKind;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;
        private readonly iGElemControl fElemControl;
        /// <summary>
        /// Starts true; a handler that wants to stop whatever reads this flag must set it to false
        /// explicitly.
        /// </summary>
        private bool fDoDefault = true;

        public iGColHdrMouseDownEventArgs(int rowIndex, int colIndex, iGColHdrKind kind, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGColHdrKind Kind
        {
            get { return fKind; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGColHdrMouseUpEventArgs : EventArgs
    {
        /// <summary>
        /// The same data as the header mouse-down arguments, field for field, but without
        /// DoDefault. A handler for this event has nothing to write back.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGColHdrKind fKind;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;
        private readonly iGElemControl fElemControl;

        public iGColHdrMouseUpEventArgs(int rowIndex, int colIndex, iGColHdrKind kind, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGColHdrKind Kind
        {
            get { return fKind; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }
    }

    public class iGColHdrClickEventArgs : EventArgs
    {
        /// <summary>
        /// Like the cell click arguments this has no button or pointer position, but it adds Kind.
        /// DoDefault is its only writable member.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGColHdrKind fKind;
        private readonly Rectangle fBounds;
        private readonly Keys fModifierKeys;
        private readonly iGElemControl fElemControl;
        /// <summary>
        /// Starts true and is changed only by a handler's write; the constructor takes no value for
        /// it.
        /// </summary>
        private bool fDoDefault = true;

        public iGColHdrClickEventArgs(int rowIndex, int colIndex, iGColHdrKind kind, Rectangle bounds, Keys modifierKeys, iGElemControl elemControl)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fBounds = bounds;
            fModifierKeys = modifierKeys;
            fElemControl = elemControl;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGColHdrKind Kind
        {
            get { return fKind; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGColHdrDoubleClickEventArgs : EventArgs
    {
        /// <summary>
        /// Only the header, its kind and its rectangle, all readonly. Unlike the click arguments
        /// there is no modifier-key field and no DoDefault.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGColHdrKind fKind;
        private readonly Rectangle fBounds;

        public iGColHdrDoubleClickEventArgs(int rowIndex, int colIndex, iGColHdrKind kind, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGColHdrKind Kind
        {
            get { return fKind; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }
    }

    public class iGColHdrXButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Just the row and column indexes plus DoDefault starting true. There is no rectangle or
        /// pointer data, so a handler works from the indexes alone.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private bool fDoDefault = true;

        public iGColHdrXButtonClickEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGColHdrStartDragEventArgs : EventArgs
    {
        /// <summary>
        /// Only the indexes of the dragged header and a DoDefault that starts true. Since this
        /// object carries no pointer position, a handler deciding on it has only the two indexes to
        /// go by.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private bool fDoDefault = true;

        public iGColHdrStartDragEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    /// <summary>
    /// Raised while a header is dragged and when it is dropped. NewOrder is the column order at
    /// the drop point, or the position in the group box when ToGroupBox is true.
    /// </summary>
    public class iGColHdrEndDragEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the start-drag arguments, this one carries a target (NewOrder and ToGroupBox) as
        /// well as the source header. All four are readonly, so DoDefault is the only thing a
        /// handler can change.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fNewOrder;
        private readonly bool fToGroupBox;
        /// <summary>
        /// Starts true at construction. Nothing in this class resets it, so if one instance were
        /// raised more than once, a false written by an earlier handler would still be there on the
        /// next raise.
        /// </summary>
        private bool fDoDefault = true;

        public iGColHdrEndDragEventArgs(int rowIndex, int colIndex, int newOrder, bool toGroupBox)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fNewOrder = newOrder;
            fToGroupBox = toGroupBox;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int NewOrder
        {
            get { return fNewOrder; }
        }

        public bool ToGroupBox
        {
            get { return fToGroupBox; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGColWidthEventArgs : EventArgs
    {
        /// <summary>
        /// Width is readonly here: a handler is told the width and cannot change it through this
        /// object. The get-width arguments further on work the other way, with the handler
        /// supplying the value.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fWidth;

        public iGColWidthEventArgs(int rowIndex, int colIndex, int width)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fWidth = width;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Width
        {
            get { return fWidth; }
        }
    }

    public class iGColDividerDoubleClickEventArgs : EventArgs
    {
        /// <summary>
        /// Only the indexes and a DoDefault that starts true. Setting it to false is the sole way a
        /// handler can affect anything through this object.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private bool fDoDefault = true;

        public iGColDividerDoubleClickEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGRowHdrMouseEnterLeaveEventArgs : EventArgs
    {
        /// <summary>
        /// Row header arguments carry a row index but no column index. This enter/leave version
        /// adds only the rectangle.
        /// </summary>
        private readonly int fRowIndex;
        private readonly Rectangle fBounds;

        public iGRowHdrMouseEnterLeaveEventArgs(int rowIndex, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }
    }

    public class iGRowHdrMouseMoveEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the column header move arguments, this has no modifier keys and no element
        /// control. MouseButtons can still hold several buttons at once.
        /// </summary>
        private readonly int fRowIndex;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;

        public iGRowHdrMouseMoveEventArgs(int rowIndex, MouseButtons button, Rectangle bounds, Point mousePos)
        {
            fRowIndex = rowIndex;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }
    }

    public class iGRowHdrMouseDownEventArgs : EventArgs
    {
        /// <summary>
        /// Has no element control, unlike the cell and column header mouse-down arguments.
        /// DoDefault starts true as in those classes.
        /// </summary>
        private readonly int fRowIndex;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;
        private bool fDoDefault = true;

        public iGRowHdrMouseDownEventArgs(int rowIndex, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGRowHdrMouseUpEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the column header mouse-up arguments, this row header version keeps a DoDefault
        /// starting true, so a handler can write false here.
        /// </summary>
        private readonly int fRowIndex;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;
        /// <summary>
        /// Initialized independently of the mouse-down flag, so a false written during mouse-down
        /// does not appear here.
        /// </summary>
        private bool fDoDefault = true;

        public iGRowHdrMouseUpEventArgs(int rowIndex, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGRowHdrClickEventArgs : EventArgs
    {
        /// <summary>
        /// No DoDefault, unlike the cell and column header click arguments. A row header click
        /// handler receives the row, rectangle and modifier keys, all readonly.
        /// </summary>
        private readonly int fRowIndex;
        private readonly Rectangle fBounds;
        private readonly Keys fModifierKeys;

        public iGRowHdrClickEventArgs(int rowIndex, Rectangle bounds, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fBounds = bounds;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }
    }

    public class iGRowHdrDoubleClickEventArgs : EventArgs
    {
        /// <summary>
        /// Only the row index and the rectangle, both readonly, with no writable member.
        /// </summary>
        private readonly int fRowIndex;
        private readonly Rectangle fBounds;

        public iGRowHdrDoubleClickEventArgs(int rowIndex, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }
    }

    public class iGRowHeightEventArgs : EventArgs
    {
        /// <summary>
        /// Height is readonly, so this reports a row height and gives a handler no way to alter it
        /// through this object.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fHeight;

        public iGRowHeightEventArgs(int rowIndex, int height)
        {
            fRowIndex = rowIndex;
            fHeight = height;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int Height
        {
            get { return fHeight; }
        }
    }

    public class iGRowDividerDoubleClickEventArgs : EventArgs
    {
        /// <summary>
        /// A single readonly row index plus DoDefault starting true. There is no column index
        /// because a row divider belongs to one row.
        /// </summary>
        private readonly int fRowIndex;
        private bool fDoDefault = true;

        public iGRowDividerDoubleClickEventArgs(int rowIndex)
        {
            fRowIndex = rowIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    /// <summary>
    /// A negative MinHeight or MaxHeight sets no limit.
    /// </summary>
    public class iGRequestRowResizeEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        /// <summary>
        /// Starts true, so resizing stays allowed unless a handler writes false.
        /// </summary>
        private bool fAllowResizing = true;
        /// <summary>
        /// Both limits start at -1. A handler that touches neither leaves the row unbounded in both
        /// directions. Setting MinHeight to 20 and leaving MaxHeight at -1 bounds it below only.
        /// </summary>
        private int fMinHeight = -1;
        private int fMaxHeight = -1;

        public iGRequestRowResizeEventArgs(int rowIndex)
        {
            fRowIndex = rowIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public bool AllowResizing
        {
            get { return fAllowResizing; }
            set { fAllowResizing = value; }
        }

        public int MinHeight
        {
            get { return fMinHeight; }
            // The setter stores any value. Nothing checks that MinHeight is not above MaxHeight,
            // so setting 50 and 30 is kept as written.
            set { fMinHeight = value; }
        }

        public int MaxHeight
        {
            get { return fMaxHeight; }
            set { fMaxHeight = value; }
        }
    }

    public class iGRowHdrDynamicColorEventArgs : EventArgs
    {
        /// <summary>
        /// Color enters with the raiser's value and leaves with whatever the last handler assigned.
        /// A handler that does nothing returns the original color. The row index, state and
        /// selection flag are readonly inputs for deciding the color.
        /// </summary>
        private readonly int fRowIndex;
        private readonly iGControlState fState;
        private readonly bool fSelected;
        /// <summary>
        /// Color is a struct, so changing it means assigning a whole new value to the property, for
        /// example e.Color = Color.FromArgb(240, 240, 255). Changing the copy returned by the
        /// getter has no effect on the stored value.
        /// </summary>
        private Color fColor;

        public iGRowHdrDynamicColorEventArgs(int rowIndex, iGControlState state, bool selected, Color color)
        {
            fRowIndex = rowIndex;
            fState = state;
            fSelected = selected;
            fColor = color;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool Selected
        {
            get { return fSelected; }
        }

        public Color Color
        {
            get { return fColor; }
            set { fColor = value; }
        }
    }

    public class iGFooterCellMouseEnterLeaveEventArgs : EventArgs
    {
        /// <summary>
        /// The footer cell arguments mirror the cell ones with an iGFooterCellKind in place of the
        /// cell data. None of the six footer mouse classes has a DoDefault or an element control,
        /// so handlers of footer mouse events can only read.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGFooterCellKind fKind;
        private readonly Rectangle fBounds;

        public iGFooterCellMouseEnterLeaveEventArgs(int rowIndex, int colIndex, iGFooterCellKind kind, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGFooterCellKind Kind
        {
            get { return fKind; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }
    }

    public class iGFooterCellMouseMoveEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the cell move arguments, this one includes modifier keys. Every field is
        /// readonly.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGFooterCellKind fKind;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;

        public iGFooterCellMouseMoveEventArgs(int rowIndex, int colIndex, iGFooterCellKind kind, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGFooterCellKind Kind
        {
            get { return fKind; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }
    }

    public class iGFooterCellMouseDownEventArgs : EventArgs
    {
        /// <summary>
        /// Same fields as the footer move arguments. Unlike the cell mouse-down arguments, there is
        /// no DoDefault, so a handler cannot cancel anything through it.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGFooterCellKind fKind;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;

        public iGFooterCellMouseDownEventArgs(int rowIndex, int colIndex, iGFooterCellKind kind, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGFooterCellKind Kind
        {
            get { return fKind; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }
    }

    public class iGFooterCellMouseUpEventArgs : EventArgs
    {
        /// <summary>
        /// Identical layout to the footer mouse-down arguments, all readonly. Nothing distinguishes
        /// the two classes except their type.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGFooterCellKind fKind;
        private readonly MouseButtons fButton;
        private readonly Rectangle fBounds;
        private readonly Point fMousePos;
        private readonly Keys fModifierKeys;

        public iGFooterCellMouseUpEventArgs(int rowIndex, int colIndex, iGFooterCellKind kind, MouseButtons button, Rectangle bounds, Point mousePos, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fButton = button;
            fBounds = bounds;
            fMousePos = mousePos;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGFooterCellKind Kind
        {
            get { return fKind; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Point MousePos
        {
            get { return fMousePos; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }
    }

    public class iGFooterCellClickEventArgs : EventArgs
    {
        /// <summary>
        /// No button or pointer position, only the cell, kind, rectangle and modifier keys, and no
        /// DoDefault unlike the cell click arguments.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGFooterCellKind fKind;
        private readonly Rectangle fBounds;
        private readonly Keys fModifierKeys;

        public iGFooterCellClickEventArgs(int rowIndex, int colIndex, iGFooterCellKind kind, Rectangle bounds, Keys modifierKeys)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fBounds = bounds;
            fModifierKeys = modifierKeys;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGFooterCellKind Kind
        {
            get { return fKind; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Keys ModifierKeys
        {
            get { return fModifierKeys; }
        }
    }

    public class iGFooterCellDoubleClickEventArgs : EventArgs
    {
        /// <summary>
        /// Only the footer cell, its kind and rectangle, all readonly. There is no modifier-key
        /// field, as with the cell double-click arguments.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGFooterCellKind fKind;
        private readonly Rectangle fBounds;

        public iGFooterCellDoubleClickEventArgs(int rowIndex, int colIndex, iGFooterCellKind kind, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGFooterCellKind Kind
        {
            get { return fKind; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }
    }

    public class iGCustomDrawCellEventArgs : EventArgs
    {
        /// <summary>
        /// Gives a handler the raiser's Graphics to paint one cell, together with the cell's
        /// rectangle, state and selection flags. The Graphics reference is shared, not copied, so a
        /// clip region or transform a handler sets stays in force after it returns unless it
        /// restores the state, for example with Graphics.Save and Graphics.Restore. Disposing the
        /// Graphics would leave the raiser with an unusable object.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly iGControlState fState;
        private readonly bool fSelected;
        /// <summary>
        /// Selected and RowSelected are separate readonly flags. A handler can see that the row is
        /// selected while this cell is not, or the reverse, and draw each case differently.
        /// </summary>
        private readonly bool fRowSelected;
        /// <summary>
        /// Stored and returned as given. The class does not alter Graphics or Bounds for it, so a
        /// handler that draws differently for printing must test this flag itself.
        /// </summary>
        private readonly bool fAdjustForPrinter;

        public iGCustomDrawCellEventArgs(int rowIndex, int colIndex, Graphics graphics, Rectangle bounds, iGControlState state, bool selected, bool rowSelected, bool adjustForPrinter)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fGraphics = graphics;
            fBounds = bounds;
            fState = state;
            fSelected = selected;
            fRowSelected = rowSelected;
            fAdjustForPrinter = adjustForPrinter;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool Selected
        {
            get { return fSelected; }
        }

        public bool RowSelected
        {
            get { return fRowSelected; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }
    }

    public class iGCustomDrawColHdrEventArgs : EventArgs
    {
        /// <summary>
        /// Header counterpart of the custom-draw cell arguments, with no selection flags. The same
        /// rule on the shared Graphics applies: state changed on it persists after the handler
        /// unless restored.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly iGControlState fState;
        private readonly bool fAdjustForPrinter;

        public iGCustomDrawColHdrEventArgs(int rowIndex, int colIndex, Graphics graphics, Rectangle bounds, iGControlState state, bool adjustForPrinter)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fGraphics = graphics;
            fBounds = bounds;
            fState = state;
            fAdjustForPrinter = adjustForPrinter;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }
    }

    public class iGCustomDrawFooterCellEventArgs : EventArgs
    {
        /// <summary>
        /// Same fields as the header draw arguments, for a footer cell. There is no DoDefault, so
        /// nothing here lets a handler skip any drawing done by the raiser.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly iGControlState fState;
        private readonly bool fAdjustForPrinter;

        public iGCustomDrawFooterCellEventArgs(int rowIndex, int colIndex, Graphics graphics, Rectangle bounds, iGControlState state, bool adjustForPrinter)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fGraphics = graphics;
            fBounds = bounds;
            fState = state;
            fAdjustForPrinter = adjustForPrinter;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }
    }

    public class iGCustomDrawFooterRowHdrEventArgs : EventArgs
    {
        /// <summary>
        /// The only custom-draw class here with neither a row nor a column index. It holds just the
        /// Graphics, the rectangle and the printer flag.
        /// </summary>
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly bool fAdjustForPrinter;

        public iGCustomDrawFooterRowHdrEventArgs(Graphics graphics, Rectangle bounds, bool adjustForPrinter)
        {
            fGraphics = graphics;
            fBounds = bounds;
            fAdjustForPrinter = adjustForPrinter;
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }
    }

    public class iGCustomDrawComboButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Adds to the header draw fields a DoDefault starting true. It is the first custom-draw
        /// arguments in this file with a writable member, so a handler can set false here and the
        /// raiser will find false on the object afterwards.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly iGControlState fState;
        private readonly bool fAdjustForPrinter;
        /// <summary>
        /// Starts true for each new instance. Writing false persists on this object because nothing
        /// here resets it.
        /// </summary>
        private bool fDoDefault = true;

        public iGCustomDrawComboButtonEventArgs(int rowIndex, int colIndex, Graphics graphics, Rectangle bounds, iGControlState state, bool adjustForPrinter)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fGraphics = graphics;
            fBounds = bounds;
            fState = state;
            fAdjustForPrinter = adjustForPrinter;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    /// <summary>
    /// One object serves the background and then the foreground event; the grid sets DoDefault
    /// back to true between them.
    /// </summary>
    public class iGCustomDrawEllipsisButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Same fields and starting DoDefault as the combo button arguments. The two classes are
        /// unrelated types, so a handler cannot serve both through one parameter type.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly iGControlState fState;
        private readonly bool fAdjustForPrinter;
        private bool fDoDefault = true;

        public iGCustomDrawEllipsisButtonEventArgs(int rowIndex, int colIndex, Graphics graphics, Rectangle bounds, iGControlState state, bool adjustForPrinter)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fGraphics = graphics;
            fBounds = bounds;
            fState = state;
            fAdjustForPrinter = adjustForPrinter;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCustomDrawLevelIndentPartEventArgs : EventArgs
    {
        /// <summary>
        /// PartIndex is stored as given with no range check. A handler cannot tell from this object
        /// how many parts the row has, so it should not assume PartIndex is below any bound.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fPartIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        /// <summary>
        /// Starts true; a handler that draws the part itself can set it to false, and that value
        /// remains on the object.
        /// </summary>
        private bool fDoDefault = true;

        public iGCustomDrawLevelIndentPartEventArgs(int rowIndex, int partIndex, Graphics graphics, Rectangle bounds)
        {
            fRowIndex = rowIndex;
            fPartIndex = partIndex;
            fGraphics = graphics;
            fBounds = bounds;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int PartIndex
        {
            get { return fPartIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCustomDrawControlEventArgs : EventArgs
    {
        /// <summary>
        /// Carries two rectangles side by side without relating them. A handler that wants to limit
        /// its work can compute Rectangle.Intersect(Bounds, ClipRectangle); that call returns
        /// Rectangle.Empty when they do not overlap, and empty means nothing needs painting.
        /// </summary>
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly Rectangle fClipRectangle;

        public iGCustomDrawControlEventArgs(Graphics graphics, Rectangle bounds, Rectangle clipRectangle)
        {
            fGraphics = graphics;
            fBounds = bounds;
            fClipRectangle = clipRectangle;
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public Rectangle ClipRectangle
        {
            get { return fClipRectangle; }
        }
    }

    public class iGCustomDrawRowHdrBackgroundEventArgs : EventArgs
    {
        /// <summary>
        /// Row header background drawing arguments, with state, selection flag and a DoDefault
        /// starting true. Unlike the cell draw arguments there is no printer flag.
        /// </summary>
        private readonly int fRowIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly iGControlState fState;
        private readonly bool fSelected;
        private bool fDoDefault = true;

        public iGCustomDrawRowHdrBackgroundEventArgs(int rowIndex, Graphics graphics, Rectangle bounds, iGControlState state, bool selected)
        {
            fRowIndex = rowIndex;
            fGraphics = graphics;
            fBounds = bounds;
            fState = state;
            fSelected = selected;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool Selected
        {
            get { return fSelected; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCustomDrawRowHdrForegroundEventArgs : EventArgs
    {
        /// <summary>
        /// Splits the row header into two rectangles, one for glyphs and one for custom drawing,
        /// both readonly. The class does not check that they are disjoint or inside the header, so
        /// a handler should draw in the one it means.
        /// </summary>
        private readonly int fRowIndex;
        private readonly Graphics fGraphics;
        private readonly Rectangle fGlyphAreaBounds;
        private readonly Rectangle fCustomAreaBounds;
        private readonly iGControlState fState;
        private readonly bool fSelected;
        /// <summary>
        /// Starts true, independently of the background arguments' flag; a false written there does
        /// not appear here.
        /// </summary>
        private bool fDoDefault = true;

        public iGCustomDrawRowHdrForegroundEventArgs(int rowIndex, Graphics graphics, Rectangle glyphAreaBounds, Rectangle customAreaBounds, iGControlState state, bool selected)
        {
            fRowIndex = rowIndex;
            fGraphics = graphics;
            fGlyphAreaBounds = glyphAreaBounds;
            fCustomAreaBounds = customAreaBounds;
            fState = state;
            fSelected = selected;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle GlyphAreaBounds
        {
            get { return fGlyphAreaBounds; }
        }

        public Rectangle CustomAreaBounds
        {
            get { return fCustomAreaBounds; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool Selected
        {
            get { return fSelected; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCustomDrawRowHdrGetWidthEventArgs : EventArgs
    {
        /// <summary>
        /// GlyphAreaWidth arrives with the raiser's value and may be overwritten. CustomAreaWidth
        /// starts at 0 and IncludeIndents at true, so a handler that changes nothing reports the
        /// given glyph width, no custom area, and indents included. Constructed with 16, a handler
        /// setting CustomAreaWidth to 40 leaves GlyphAreaWidth 16 and CustomAreaWidth 40.
        /// </summary>
        private readonly int fRowIndex;
        private readonly Graphics fGraphics;
        private int fGlyphAreaWidth;
        private int fCustomAreaWidth = 0;
        /// <summary>
        /// Starts true; only an explicit false from a handler changes it.
        /// </summary>
        private bool fIncludeIndents = true;

        public iGCustomDrawRowHdrGetWidthEventArgs(int rowIndex, Graphics graphics, int glyphAreaWidth)
        {
            fRowIndex = rowIndex;
            fGraphics = graphics;
            fGlyphAreaWidth = glyphAreaWidth;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public int GlyphAreaWidth
        {
            get { return fGlyphAreaWidth; }
            // The setter stores any value, including a negative one; nothing here clamps it.
            set { fGlyphAreaWidth = value; }
        }

        public int CustomAreaWidth
        {
            get { return fCustomAreaWidth; }
            set { fCustomAreaWidth = value; }
        }

        public bool IncludeIndents
        {
            get { return fIncludeIndents; }
            set { fIncludeIndents = value; }
        }
    }

    public class iGCustomDrawRowHdrGetHeightEventArgs : EventArgs
    {
        /// <summary>
        /// Vertical twin of the get-width arguments. GlyphAreaHeight comes from the constructor,
        /// CustomAreaHeight starts at 0 and IncludeIndents at true. A handler that sets only
        /// CustomAreaHeight to 12 leaves the glyph height as passed.
        /// </summary>
        private readonly int fRowIndex;
        private readonly Graphics fGraphics;
        private int fGlyphAreaHeight;
        private int fCustomAreaHeight = 0;
        private bool fIncludeIndents = true;

        public iGCustomDrawRowHdrGetHeightEventArgs(int rowIndex, Graphics graphics, int glyphAreaHeight)
        {
            fRowIndex = rowIndex;
            fGraphics = graphics;
            fGlyphAreaHeight = glyphAreaHeight;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public int GlyphAreaHeight
        {
            get { return fGlyphAreaHeight; }
            set { fGlyphAreaHeight = value; }
        }

        public int CustomAreaHeight
        {
            get { return fCustomAreaHeight; }
            set { fCustomAreaHeight = value; }
        }

        public bool IncludeIndents
        {
            get { return fIncludeIndents; }
            set { fIncludeIndents = value; }
        }
    }

    /// <summary>
    /// Height is the height available for the contents; the handler sets Width.
    /// </summary>
    public class iGCustomDrawCellGetWidthEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fHeight;
        /// <summary>
        /// Starts at 0, so a handler that does not write Width reports a width of zero. The setter
        /// accepts a negative value unchanged.
        /// </summary>
        private int fWidth = 0;

        public iGCustomDrawCellGetWidthEventArgs(int rowIndex, int colIndex, int height)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fHeight = height;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Height
        {
            get { return fHeight; }
        }

        public int Width
        {
            get { return fWidth; }
            set { fWidth = value; }
        }
    }

    /// <summary>
    /// Width is the width available for the contents; the handler sets Height.
    /// </summary>
    public class iGCustomDrawCellGetHeightEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fWidth;
        /// <summary>
        /// Starts at 0; with Width 120 available and a handler setting Height to 36, the object
        /// holds Width 120 and Height 36 afterwards. An untouched object reports zero.
        /// </summary>
        private int fHeight = 0;

        public iGCustomDrawCellGetHeightEventArgs(int rowIndex, int colIndex, int width)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fWidth = width;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Width
        {
            get { return fWidth; }
        }

        public int Height
        {
            get { return fHeight; }
            set { fHeight = value; }
        }
    }

    /// <summary>
    /// Height is the height available for the contents; the handler sets Width.
    /// </summary>
    public class iGCustomDrawColHdrGetWidthEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fHeight;
        /// <summary>
        /// Same rule as the cell version: the width starts at 0 and keeps any value the handler
        /// writes, with no clamp.
        /// </summary>
        private int fWidth = 0;

        public iGCustomDrawColHdrGetWidthEventArgs(int rowIndex, int colIndex, int height)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fHeight = height;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Height
        {
            get { return fHeight; }
        }

        public int Width
        {
            get { return fWidth; }
            set { fWidth = value; }
        }
    }

    /// <summary>
    /// Width is the width available for the contents; the handler sets Height.
    /// </summary>
    public class iGCustomDrawColHdrGetHeightEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fWidth;
        /// <summary>
        /// Starts at 0 and is stored exactly as the handler writes it.
        /// </summary>
        private int fHeight = 0;

        public iGCustomDrawColHdrGetHeightEventArgs(int rowIndex, int colIndex, int width)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fWidth = width;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Width
        {
            get { return fWidth; }
        }

        public int Height
        {
            get { return fHeight; }
            set { fHeight = value; }
        }
    }

    /// <summary>
    /// Height is the height available for the contents; the handler sets Width.
    /// </summary>
    public class iGCustomDrawFooterCellGetWidthEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fHeight;
        /// <summary>
        /// Starts at 0; a footer cell handler that does nothing reports zero width.
        /// </summary>
        private int fWidth = 0;

        public iGCustomDrawFooterCellGetWidthEventArgs(int rowIndex, int colIndex, int height)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fHeight = height;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Height
        {
            get { return fHeight; }
        }

        public int Width
        {
            get { return fWidth; }
            set { fWidth = value; }
        }
    }

    /// <summary>
    /// Width is the width available for the contents; the handler sets Height.
    /// </summary>
    public class iGCustomDrawFooterCellGetHeightEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly int fWidth;
        /// <summary>
        /// Starts at 0, as in the other get-height arguments, with no lower or upper bound
        /// enforced.
        /// </summary>
        private int fHeight = 0;

        public iGCustomDrawFooterCellGetHeightEventArgs(int rowIndex, int colIndex, int width)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fWidth = width;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Width
        {
            get { return fWidth; }
        }

        public int Height
        {
            get { return fHeight; }
            set { fHeight = value; }
        }
    }

    public class iGCellDynamicContentsEventArgs : EventArgs
    {
        /// <summary>
        /// Text, ImageIndex and CheckState come in with the raiser's values and go out with
        /// whatever the last handler stored. Untouched, they return the originals. Only the row and
        /// column are fixed.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// Text may be null if the raiser or a handler passes null; the class stores it without
        /// checking.
        /// </summary>
        private string fText;
        /// <summary>
        /// Stored and returned as an int with no range check; a handler may set any value, negative
        /// included.
        /// </summary>
        private int fImageIndex;
        /// <summary>
        /// CheckState is the WinForms enumeration with Unchecked, Checked and Indeterminate. The
        /// setter also accepts a cast integer outside those three, since enums are not
        /// range-checked.
        /// </summary>
        private CheckState fCheckState;

        public iGCellDynamicContentsEventArgs(int rowIndex, int colIndex, string text, int imageIndex, CheckState checkState)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fText = text;
            fImageIndex = imageIndex;
            fCheckState = checkState;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public int ImageIndex
        {
            get { return fImageIndex; }
            set { fImageIndex = value; }
        }

        public CheckState CheckState
        {
            get { return fCheckState; }
            set { fCheckState = value; }
        }
    }

    public class iGFooterCellDynamicContentsEventArgs : EventArgs
    {
        /// <summary>
        /// Like the cell dynamic-contents arguments, but with a readonly decimal Total in place of
        /// the check state. A handler can base Text on Total, for example Total.ToString("N2")
        /// giving "1,234.50" for 1234.5 in an en-US culture, yet it cannot change Total itself.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly decimal fTotal;
        private string fText;
        private int fImageIndex;

        public iGFooterCellDynamicContentsEventArgs(int rowIndex, int colIndex, decimal total, string text, int imageIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fTotal = total;
            fText = text;
            fImageIndex = imageIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public decimal Total
        {
            get { return fTotal; }
        }

        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public int ImageIndex
        {
            get { return fImageIndex; }
            set { fImageIndex = value; }
        }
    }

    public class iGCellDynamicFormattingEventArgs : EventArgs
    {
        /// <summary>
        /// The colors and font start with the raiser's values and can be replaced by a handler. The
        /// index, selection and printer fields are readonly.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly bool fSelected;
        private readonly bool fRowSelected;
        private readonly bool fAdjustForPrinter;
        private Color fBackColor;
        private Color fForeColor;
        /// <summary>
        /// Font is a class, so this field refers to the same object the raiser passed, not a copy.
        /// The setter replaces the reference rather than changing that object, and Font's own
        /// properties are read-only.
        /// </summary>
        private Font fFont;

        public iGCellDynamicFormattingEventArgs(int rowIndex, int colIndex, bool selected, bool rowSelected, bool adjustForPrinter, Color backColor, Color foreColor, Font font)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fSelected = selected;
            fRowSelected = rowSelected;
            fAdjustForPrinter = adjustForPrinter;
            fBackColor = backColor;
            fForeColor = foreColor;
            fFont = font;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public bool Selected
        {
            get { return fSelected; }
        }

        public bool RowSelected
        {
            get { return fRowSelected; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }

        public Color BackColor
        {
            get { return fBackColor; }
            set { fBackColor = value; }
        }

        public Color ForeColor
        {
            get { return fForeColor; }
            set { fForeColor = value; }
        }

        public Font Font
        {
            get { return fFont; }
            set { fFont = value; }
        }
    }

    public class iGColHdrDynamicFormattingEventArgs : EventArgs
    {
        /// <summary>
        /// Header version of the dynamic formatting arguments, with a control state instead of
        /// selection flags. The same in/out rule holds: BackColor, ForeColor and Font leave with
        /// the handler's last values.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGControlState fState;
        private readonly bool fAdjustForPrinter;
        private Color fBackColor;
        private Color fForeColor;
        private Font fFont;

        public iGColHdrDynamicFormattingEventArgs(int rowIndex, int colIndex, iGControlState state, bool adjustForPrinter, Color backColor, Color foreColor, Font font)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fState = state;
            fAdjustForPrinter = adjustForPrinter;
            fBackColor = backColor;
            fForeColor = foreColor;
            fFont = font;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }

        public Color BackColor
        {
            get { return fBackColor; }
            set { fBackColor = value; }
        }

        public Color ForeColor
        {
            get { return fForeColor; }
            set { fForeColor = value; }
        }

        public Font Font
        {
            get { return fFont; }
            set { fFont = value; }
        }
    }

    public class iGFooterCellDynamicFormattingEventArgs : EventArgs
    {
        /// <summary>
        /// Footer version: the decimal Total and the printer flag are readonly inputs, while the
        /// colors and font are in/out. A handler can colour negative totals by testing Total &lt; 0
        /// and assigning ForeColor.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly decimal fTotal;
        private readonly bool fAdjustForPrinter;
        private Color fBackColor;
        private Color fForeColor;
        private Font fFont;

        public iGFooterCellDynamicFormattingEventArgs(int rowIndex, int colIndex, decimal total, bool adjustForPrinter, Color backColor, Color foreColor, Font font)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fTotal = total;
            fAdjustForPrinter = adjustForPrinter;
            fBackColor = backColor;
            fForeColor = foreColor;
            fFont = font;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public decimal Total
        {
            get { return fTotal; }
        }

        public bool AdjustForPrinter
        {
            get { return fAdjustForPrinter; }
        }

        public Color BackColor
        {
            get { return fBackColor; }
            set { fBackColor = value; }
        }

        public Color ForeColor
        {
            get { return fForeColor; }
            set { fForeColor = value; }
        }

        public Font Font
        {
            get { return fFont; }
            set { fFont = value; }
        }
    }

    public class iGCellDynamicStringFormatEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// StringFormat is a mutable class, and this field holds the caller's instance. Changing
        /// e.StringFormat.Alignment in place alters that shared object. To affect only this cell,
        /// assign a copy, for example (StringFormat)e.StringFormat.Clone(), and change that.
        /// </summary>
        private StringFormat fStringFormat;

        public iGCellDynamicStringFormatEventArgs(int rowIndex, int colIndex, StringFormat stringFormat)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fStringFormat = stringFormat;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public StringFormat StringFormat
        {
            get { return fStringFormat; }
            set { fStringFormat = value; }
        }
    }

    public class iGFooterCellDynamicStringFormatEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly decimal fTotal;
        /// <summary>
        /// Same sharing rule as the cell string format: edit a clone and assign it rather than
        /// mutating the object passed in. Total is a readonly input.
        /// </summary>
        private StringFormat fStringFormat;

        public iGFooterCellDynamicStringFormatEventArgs(int rowIndex, int colIndex, decimal total, StringFormat stringFormat)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fTotal = total;
            fStringFormat = stringFormat;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public decimal Total
        {
            get { return fTotal; }
        }

        public StringFormat StringFormat
        {
            get { return fStringFormat; }
            set { fStringFormat = value; }
        }
    }

    public class iGAdjustTreeButtonLocationEventArgs : EventArgs
    {
        /// <summary>
        /// Only ButtonY is writable; the button height and the available place are readonly. To
        /// centre the button, a handler can set ButtonY = PlaceY + (PlaceHeight - ButtonHeight) /
        /// 2. With PlaceY 20, PlaceHeight 18 and ButtonHeight 9, integer division gives 20 + 4 =
        /// 24.
        /// </summary>
        private int fButtonY;
        private readonly int fButtonHeight;
        private readonly int fPlaceY;
        private readonly int fPlaceHeight;

        public iGAdjustTreeButtonLocationEventArgs(int buttonY, int buttonHeight, int placeY, int placeHeight)
        {
            fButtonY = buttonY;
            fButtonHeight = buttonHeight;
            fPlaceY = placeY;
            fPlaceHeight = placeHeight;
        }

        public int ButtonY
        {
            get { return fButtonY; }
            set { fButtonY = value; }
        }

        public int ButtonHeight
        {
            get { return fButtonHeight; }
        }

        public int PlaceY
        {
            get { return fPlaceY; }
        }

        public int PlaceHeight
        {
            get { return fPlaceHeight; }
        }
    }

    public class iGRequestCellToolTipTextEventArgs : EventArgs
    {
        /// <summary>
        /// Text and AutoPopDelay arrive with the raiser's values and can be overwritten. The class
        /// gives no meaning to particular values of either, so an empty or null Text is stored like
        /// any other.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private string fText;
        /// <summary>
        /// An int stored as given, with no range check.
        /// </summary>
        private int fAutoPopDelay;

        public iGRequestCellToolTipTextEventArgs(int rowIndex, int colIndex, string text, int autoPopDelay)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fText = text;
            fAutoPopDelay = autoPopDelay;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public int AutoPopDelay
        {
            get { return fAutoPopDelay; }
            set { fAutoPopDelay = value; }
        }
    }

    public class iGRequestColHdrToolTipTextEventArgs : EventArgs
    {
        /// <summary>
        /// Header version of the tooltip request, adding a readonly Kind. Text and AutoPopDelay
        /// remain in/out.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGColHdrKind fKind;
        private string fText;
        private int fAutoPopDelay;

        public iGRequestColHdrToolTipTextEventArgs(int rowIndex, int colIndex, iGColHdrKind kind, string text, int autoPopDelay)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fText = text;
            fAutoPopDelay = autoPopDelay;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGColHdrKind Kind
        {
            get { return fKind; }
        }

        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public int AutoPopDelay
        {
            get { return fAutoPopDelay; }
            set { fAutoPopDelay = value; }
        }
    }

    public class iGRequestFooterCellToolTipTextEventArgs : EventArgs
    {
        /// <summary>
        /// Footer version of the tooltip request. It keeps a readonly footer kind, and only Text
        /// and AutoPopDelay may be changed.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGFooterCellKind fKind;
        private string fText;
        private int fAutoPopDelay;

        public iGRequestFooterCellToolTipTextEventArgs(int rowIndex, int colIndex, iGFooterCellKind kind, string text, int autoPopDelay)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKind = kind;
            fText = text;
            fAutoPopDelay = autoPopDelay;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGFooterCellKind Kind
        {
            get { return fKind; }
        }

        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public int AutoPopDelay
        {
            get { return fAutoPopDelay; }
            set { fAutoPopDelay = value; }
        }
    }

    public class iGRequestElemControlToolTipTextEventArgs : EventArgs
    {
        /// <summary>
        /// Tooltip request for an element control within a cell. The element control is readonly,
        /// and the text and delay are in/out as in the other tooltip arguments.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly iGElemControl fElemControl;
        private string fText;
        private int fAutoPopDelay;

        public iGRequestElemControlToolTipTextEventArgs(int rowIndex, int colIndex, iGElemControl elemControl, string text, int autoPopDelay)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fElemControl = elemControl;
            fText = text;
            fAutoPopDelay = autoPopDelay;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGElemControl ElemControl
        {
            get { return fElemControl; }
        }

        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public int AutoPopDelay
        {
            get { return fAutoPopDelay; }
            set { fAutoPopDelay = value; }
        }
    }

    public class iGCurRowChangeRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike most DoDefault fields in this file, this one has no initializer. Its starting
        /// value is whatever the constructor receives, so it may already be false when the first
        /// handler sees it.
        /// </summary>
        private readonly int fRowIndex;
        private bool fDoDefault;

        /// <summary>
        /// With doDefault passed as false, a handler that does nothing leaves it false. A handler
        /// has to write true to turn it on.
        /// </summary>
        public iGCurRowChangeRequestEventArgs(int rowIndex, bool doDefault)
        {
            fRowIndex = rowIndex;
            fDoDefault = doDefault;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCurColChangeRequestEventArgs : EventArgs
    {
        private readonly int fColIndex;
        /// <summary>
        /// As with the row request, the starting value comes from the constructor rather than a
        /// fixed true.
        /// </summary>
        private bool fDoDefault;

        public iGCurColChangeRequestEventArgs(int colIndex, bool doDefault)
        {
            fColIndex = colIndex;
            fDoDefault = doDefault;
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGCurCellChangeRequestEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// Starting value taken from the constructor. A handler sees the raiser's choice and may
        /// overwrite it either way.
        /// </summary>
        private bool fDoDefault;

        public iGCurCellChangeRequestEventArgs(int rowIndex, int colIndex, bool doDefault)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fDoDefault = doDefault;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    /// <summary>
    /// A null index means that there was, or is, no current row.
    /// </summary>
    public class iGCurRowChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both indexes are int?, so a handler must check HasValue before reading .Value. Reading
        /// .Value on a null int? throws InvalidOperationException. Moving from row 3 to row 7 gives
        /// PrevRowIndex 3 and CurRowIndex 7.
        /// </summary>
        private readonly int? fPrevRowIndex;
        private readonly int? fCurRowIndex;

        public iGCurRowChangedEventArgs(int? prevRowIndex, int? curRowIndex)
        {
            fPrevRowIndex = prevRowIndex;
            fCurRowIndex = curRowIndex;
        }

        public int? PrevRowIndex
        {
            get { return fPrevRowIndex; }
        }

        public int? CurRowIndex
        {
            get { return fCurRowIndex; }
        }
    }

    /// <summary>
    /// A null index means that there was, or is, no current column.
    /// </summary>
    public class iGCurColChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Same pattern for columns: PrevColIndex.HasValue false with CurColIndex 2 means a current
        /// column appeared at index 2.
        /// </summary>
        private readonly int? fPrevColIndex;
        private readonly int? fCurColIndex;

        public iGCurColChangedEventArgs(int? prevColIndex, int? curColIndex)
        {
            fPrevColIndex = prevColIndex;
            fCurColIndex = curColIndex;
        }

        public int? PrevColIndex
        {
            get { return fPrevColIndex; }
        }

        public int? CurColIndex
        {
            get { return fCurColIndex; }
        }
    }

    /// <summary>
    /// A null index means that there was, or is, no current cell.
    /// </summary>
    public class iGCurCellChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Each of the four indexes is nullable on its own, so nothing here forces row and column
        /// nullity to match. A handler should test each HasValue separately.
        /// </summary>
        private readonly int? fPrevRowIndex;
        private readonly int? fPrevColIndex;
        private readonly int? fCurRowIndex;
        private readonly int? fCurColIndex;

        public iGCurCellChangedEventArgs(int? prevRowIndex, int? prevColIndex, int? curRowIndex, int? curColIndex)
        {
            fPrevRowIndex = prevRowIndex;
            fPrevColIndex = prevColIndex;
            fCurRowIndex = curRowIndex;
            fCurColIndex = curColIndex;
        }

        public int? PrevRowIndex
        {
            get { return fPrevRowIndex; }
        }

        public int? PrevColIndex
        {
            get { return fPrevColIndex; }
        }

        public int? CurRowIndex
        {
            get { return fCurRowIndex; }
        }

        public int? CurColIndex
        {
            get { return fCurColIndex; }
        }
    }

    /// <summary>
    /// KeyChar is the character that started the edit ('\0' if none). Text is the text the editor
    /// starts with.
    /// </summary>
    public class iGRequestEditEventArgs : EventArgs
    {
        /// <summary>
        /// KeyChar is readonly, while Text and DoDefault can be changed. DoDefault has no
        /// initializer and takes its start value from the constructor, unlike the click and mouse
        /// arguments.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly char fKeyChar;
        /// <summary>
        /// Writable, so a handler can replace the text the editor begins with; null is stored
        /// without a check.
        /// </summary>
        private string fText;
        private bool fDoDefault;

        public iGRequestEditEventArgs(int rowIndex, int colIndex, char keyChar, string text, bool doDefault)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKeyChar = keyChar;
            fText = text;
            fDoDefault = doDefault;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public char KeyChar
        {
            get { return fKeyChar; }
        }

        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    /// <summary>
    /// Exception is the error of the text conversion, or null. The handler may change the new value,
    /// image index and list item, and decides with Result.
    /// </summary>
    public class iGBeforeCommitEditEventArgs : EventArgs
    {
        /// <summary>
        /// NewText and Exception are readonly, while NewValue, NewImageIndex,
        /// NewDropDownControlItem and Result may be replaced. Result starts at iGEditResult.Commit,
        /// so a handler that writes nothing leaves that choice in place.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly string fNewText;
        /// <summary>
        /// Held as object, so a value type arrives boxed. Assigning a new value replaces the
        /// reference and leaves NewText unchanged; the two can then disagree.
        /// </summary>
        private object fNewValue;
        private int fNewImageIndex;
        private object fNewDropDownControlItem;
        /// <summary>
        /// Readonly: a handler can inspect the conversion error but cannot clear it. The error
        /// stays on the object even if the handler supplies a valid NewValue.
        /// </summary>
        private readonly Exception fException;
        private iGEditResult fResult = iGEditResult.Commit;

        public iGBeforeCommitEditEventArgs(int rowIndex, int colIndex, string newText, object newValue, int newImageIndex, object newDropDownControlItem, Exception exception)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fNewText = newText;
            fNewValue = newValue;
            fNewImageIndex = newImageIndex;
            fNewDropDownControlItem = newDropDownControlItem;
            fException = exception;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public string NewText
        {
            get { return fNewText; }
        }

        public object NewValue
        {
            get { return fNewValue; }
            set { fNewValue = value; }
        }

        public int NewImageIndex
        {
            get { return fNewImageIndex; }
            set { fNewImageIndex = value; }
        }

        public object NewDropDownControlItem
        {
            get { return fNewDropDownControlItem; }
            set { fNewDropDownControlItem = value; }
        }

        public Exception Exception
        {
            get { return fException; }
        }

        public iGEditResult Result
        {
            get { return fResult; }
            set { fResult = value; }
        }
    }

    public class iGAfterCommitEditEventArgs : EventArgs
    {
        /// <summary>
        /// Only the row and column of the committed cell, both readonly.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;

        public iGAfterCommitEditEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }

    public class iGCancelEditEventArgs : EventArgs
    {
        /// <summary>
        /// Only the row and column of the cell, both readonly, with nothing to write back.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;

        public iGCancelEditEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }

    public class iGColHdrComboBeforeCommitEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the cell before-commit arguments, the new value, image index and item are all
        /// readonly here. A handler can only accept or change the outcome through Result, which
        /// starts at iGEditResult.Commit.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly object fNewValue;
        private readonly int fNewImageIndex;
        private readonly object fNewDropDownControlItem;
        private iGEditResult fResult = iGEditResult.Commit;

        public iGColHdrComboBeforeCommitEventArgs(int rowIndex, int colIndex, object newValue, int newImageIndex, object newDropDownControlItem)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fNewValue = newValue;
            fNewImageIndex = newImageIndex;
            fNewDropDownControlItem = newDropDownControlItem;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public object NewValue
        {
            get { return fNewValue; }
        }

        public int NewImageIndex
        {
            get { return fNewImageIndex; }
        }

        public object NewDropDownControlItem
        {
            get { return fNewDropDownControlItem; }
        }

        public iGEditResult Result
        {
            get { return fResult; }
            set { fResult = value; }
        }
    }

    public class iGColHdrComboAfterCommitEventArgs : EventArgs
    {
        /// <summary>
        /// Row and column only, readonly.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;

        public iGColHdrComboAfterCommitEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }

    public class iGColHdrComboCancelEventArgs : EventArgs
    {
        /// <summary>
        /// Row and column only, readonly.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;

        public iGColHdrComboCancelEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }

    public class iGRequestAutoCompleteControlEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// Writable: the control comes in as the raiser passed it (possibly null) and leaves as the
        /// last handler set it.
        /// </summary>
        private IiGAutoCompleteControl fControl;

        public iGRequestAutoCompleteControlEventArgs(int rowIndex, int colIndex, IiGAutoCompleteControl control)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fControl = control;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public IiGAutoCompleteControl Control
        {
            get { return fControl; }
            set { fControl = value; }
        }
    }

    public class iGAutoCompleteControlValueSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Held as object, so a selected value type arrives boxed and a handler must cast or unbox
        /// it. Null is stored as is.
        /// </summary>
        private readonly object fValue;

        public iGAutoCompleteControlValueSelectedEventArgs(object value)
        {
            fValue = value;
        }

        public object Value
        {
            get { return fValue; }
        }
    }

    public class iGTextBoxEventArgs : EventArgs
    {
        /// <summary>
        /// Two readonly indexes naming the cell whose text box raised the event.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;

        public iGTextBoxEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }

    public class iGTextBoxKeyDownEventArgs : EventArgs
    {
        /// <summary>
        /// KeyData combines the key code and the modifiers. For Ctrl+C it equals Keys.Control |
        /// Keys.C; KeyData &amp; Keys.KeyCode gives Keys.C, and KeyData &amp; Keys.Modifiers gives
        /// Keys.Control.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly Keys fKeyData;
        /// <summary>
        /// Starts true, while SuppressKeyPress starts false. A handler that changes nothing leaves
        /// both as they began, and they are independent, so either can be set without the other.
        /// </summary>
        private bool fDoDefault = true;
        private bool fSuppressKeyPress = false;

        public iGTextBoxKeyDownEventArgs(int rowIndex, int colIndex, Keys keyData)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKeyData = keyData;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Keys KeyData
        {
            get { return fKeyData; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }

        public bool SuppressKeyPress
        {
            get { return fSuppressKeyPress; }
            set { fSuppressKeyPress = value; }
        }
    }

    public class iGTextBoxKeyPressEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// A single char, readonly. A handler can inspect it and set DoDefault but cannot
        /// substitute another character here. The filter-char arguments are the class with a
        /// writable character.
        /// </summary>
        private readonly char fKeyChar;
        private bool fDoDefault = true;

        public iGTextBoxKeyPressEventArgs(int rowIndex, int colIndex, char keyChar)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKeyChar = keyChar;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public char KeyChar
        {
            get { return fKeyChar; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGTextBoxKeyUpEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// KeyData with no writable member, so a key-up handler can only observe. The same masking
        /// with Keys.KeyCode and Keys.Modifiers applies as in the key-down arguments.
        /// </summary>
        private readonly Keys fKeyData;

        public iGTextBoxKeyUpEventArgs(int rowIndex, int colIndex, Keys keyData)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fKeyData = keyData;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public Keys KeyData
        {
            get { return fKeyData; }
        }
    }

    public class iGTextBoxTextChangedEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// A readonly snapshot of the text at the time of construction. Later edits in the box do
        /// not change this string, since strings are immutable.
        /// </summary>
        private readonly string fText;

        public iGTextBoxTextChangedEventArgs(int rowIndex, int colIndex, string text)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fText = text;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public string Text
        {
            get { return fText; }
        }
    }

    /// <summary>
    /// The handler may replace Char; '\0' rejects the character.
    /// </summary>
    public class iGTextBoxFilterCharEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private char fChar;

        public iGTextBoxFilterCharEventArgs(int rowIndex, int colIndex, char @char)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fChar = @char;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public char Char
        {
            get { return fChar; }
            set { fChar = value; }
        }
    }

    public class iGRowSetChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are readonly and stored without checks. Count may be zero or negative if
        /// passed so.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fCount;

        public iGRowSetChangeEventArgs(int rowIndex, int count)
        {
            fRowIndex = rowIndex;
            fCount = count;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int Count
        {
            get { return fCount; }
        }
    }

    public class iGColSetChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Column counterpart of the row set change arguments, with a readonly index and count.
        /// </summary>
        private readonly int fColIndex;
        private readonly int fCount;

        public iGColSetChangeEventArgs(int colIndex, int count)
        {
            fColIndex = colIndex;
            fCount = count;
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int Count
        {
            get { return fCount; }
        }
    }

    public class iGColOrderChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Three readonly ints stored as passed. The class does not check that SrcOrder and
        /// DstOrder differ or that Count is positive.
        /// </summary>
        private readonly int fSrcOrder;
        private readonly int fDstOrder;
        private readonly int fCount;

        public iGColOrderChangedEventArgs(int srcOrder, int dstOrder, int count)
        {
            fSrcOrder = srcOrder;
            fDstOrder = dstOrder;
            fCount = count;
        }

        public int SrcOrder
        {
            get { return fSrcOrder; }
        }

        public int DstOrder
        {
            get { return fDstOrder; }
        }

        public int Count
        {
            get { return fCount; }
        }
    }

    public class iGRowVisibleChangedEventArgs : EventArgs
    {
        /// <summary>
        /// A readonly row index and the visibility it now has; there is nothing to write back.
        /// </summary>
        private readonly int fRowIndex;
        private readonly bool fVisible;

        public iGRowVisibleChangedEventArgs(int rowIndex, bool visible)
        {
            fRowIndex = rowIndex;
            fVisible = visible;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public bool Visible
        {
            get { return fVisible; }
        }
    }

    public class iGBeforeRowStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Expanded is readonly, while DoDefault starts true and can be set to false by a handler.
        /// The after-change arguments have no such flag.
        /// </summary>
        private readonly int fRowIndex;
        private readonly bool fExpanded;
        private bool fDoDefault = true;

        public iGBeforeRowStateChangedEventArgs(int rowIndex, bool expanded)
        {
            fRowIndex = rowIndex;
            fExpanded = expanded;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public bool Expanded
        {
            get { return fExpanded; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    public class iGAfterRowStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Same data as the before-change arguments but without DoDefault, so a handler can only
        /// read.
        /// </summary>
        private readonly int fRowIndex;
        private readonly bool fExpanded;

        public iGAfterRowStateChangedEventArgs(int rowIndex, bool expanded)
        {
            fRowIndex = rowIndex;
            fExpanded = expanded;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public bool Expanded
        {
            get { return fExpanded; }
        }
    }

    public class iGAfterAutoGroupRowCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Three readonly indexes: one row, and a row and column paired with it. The class does not
        /// link them, so each must be used as its own value.
        /// </summary>
        private readonly int fAutoGroupRowIndex;
        private readonly int fGroupedRowIndex;
        private readonly int fGroupedColIndex;

        public iGAfterAutoGroupRowCreatedEventArgs(int autoGroupRowIndex, int groupedRowIndex, int groupedColIndex)
        {
            fAutoGroupRowIndex = autoGroupRowIndex;
            fGroupedRowIndex = groupedRowIndex;
            fGroupedColIndex = groupedColIndex;
        }

        public int AutoGroupRowIndex
        {
            get { return fAutoGroupRowIndex; }
        }

        public int GroupedRowIndex
        {
            get { return fGroupedRowIndex; }
        }

        public int GroupedColIndex
        {
            get { return fGroupedColIndex; }
        }
    }

    public class iGCustomGroupValueEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        /// <summary>
        /// Starts null; a handler that does not write Value leaves it null. Anything assigned is
        /// kept as an object reference, with value types boxed.
        /// </summary>
        private object fValue = null;

        public iGCustomGroupValueEventArgs(int rowIndex, int colIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public object Value
        {
            get { return fValue; }
            set { fValue = value; }
        }
    }

    /// <summary>
    /// The handler compares the two rows and sets Result like IComparer.Compare.
    /// </summary>
    public class iGCustomSortEventArgs : EventArgs
    {
        /// <summary>
        /// For rows 4 and 9, a handler that wants row 4 first sets Result to any negative number,
        /// such as -1; to put row 9 first, any positive number. Result starts at 0, so an untouched
        /// object reports the two rows as equal.
        /// </summary>
        private readonly int fRowIndex1;
        private readonly int fRowIndex2;
        private int fResult = 0;

        public iGCustomSortEventArgs(int rowIndex1, int rowIndex2)
        {
            fRowIndex1 = rowIndex1;
            fRowIndex2 = rowIndex2;
        }

        public int RowIndex1
        {
            get { return fRowIndex1; }
        }

        public int RowIndex2
        {
            get { return fRowIndex2; }
        }

        public int Result
        {
            get { return fResult; }
            set { fResult = value; }
        }
    }

    /// <summary>
    /// DataRow is set when the grid is filled from a data view, DataReader when it is filled from a
    /// data reader; the other is null.
    /// </summary>
    public class iGFillWithDataRowAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Both references are readonly, so a handler can read the source row or reader but cannot
        /// swap them. Reading from the IDataReader uses its current record, and calling Read on it
        /// would move the reader on for everyone sharing it.
        /// </summary>
        private readonly int fRowIndex;
        private readonly DataRow fDataRow;
        private readonly IDataReader fDataReader;

        public iGFillWithDataRowAddedEventArgs(int rowIndex, DataRow dataRow, IDataReader dataReader)
        {
            fRowIndex = rowIndex;
            fDataRow = dataRow;
            fDataReader = dataReader;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public DataRow DataRow
        {
            get { return fDataRow; }
        }

        public IDataReader DataReader
        {
            get { return fDataReader; }
        }
    }

    public class iGRequestSearchAsTypeMatchRuleEventArgs : EventArgs
    {
        private readonly int fColIndex;
        /// <summary>
        /// Writable: it enters with the raiser's rule and leaves with whatever the last handler
        /// assigned.
        /// </summary>
        private iGMatchRule fMatchRule;

        public iGRequestSearchAsTypeMatchRuleEventArgs(int colIndex, iGMatchRule matchRule)
        {
            fColIndex = colIndex;
            fMatchRule = matchRule;
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public iGMatchRule MatchRule
        {
            get { return fMatchRule; }
            set { fMatchRule = value; }
        }
    }

    public class iGSearchAsTypeCustomCompareEventArgs : EventArgs
    {
        private readonly int fRowIndex;
        private readonly int fColIndex;
        private readonly string fSearchText;
        /// <summary>
        /// Starts false, so a handler must set true explicitly to report a match. With several
        /// handlers, the last write decides.
        /// </summary>
        private bool fMatch = false;

        public iGSearchAsTypeCustomCompareEventArgs(int rowIndex, int colIndex, string searchText)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fSearchText = searchText;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public string SearchText
        {
            get { return fSearchText; }
        }

        public bool Match
        {
            get { return fMatch; }
            set { fMatch = value; }
        }
    }

    /// <summary>
    /// The handler unmerges the cells and sets CellsUnmerged to let the sort or grouping go on.
    /// </summary>
    public class iGUnmergeCellsRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// Starts with the constructor's value rather than a fixed default, so it may already be
        /// true when a handler sees it. Reason and ColIndex are readonly.
        /// </summary>
        private bool fCellsUnmerged;
        private readonly iGUnmergeCellsRequiredReason fReason;
        private readonly int fColIndex;

        public iGUnmergeCellsRequiredEventArgs(bool cellsUnmerged, iGUnmergeCellsRequiredReason reason, int colIndex)
        {
            fCellsUnmerged = cellsUnmerged;
            fReason = reason;
            fColIndex = colIndex;
        }

        public bool CellsUnmerged
        {
            get { return fCellsUnmerged; }
            set { fCellsUnmerged = value; }
        }

        public iGUnmergeCellsRequiredReason Reason
        {
            get { return fReason; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }

    public class iGScrollBarCustomButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// A single readonly index of the custom button.
        /// </summary>
        private readonly int fIndex;

        public iGScrollBarCustomButtonClickEventArgs(int index)
        {
            fIndex = index;
        }

        public int Index
        {
            get { return fIndex; }
        }
    }

    public class iGScrollBarCustomButtonDrawEventArgs : EventArgs
    {
        private readonly Graphics fGraphics;
        private readonly Rectangle fBounds;
        private readonly int fIndex;
        private readonly iGControlState fState;
        /// <summary>
        /// Starts false, so a handler that draws the button itself must set true; otherwise the
        /// object still reports false.
        /// </summary>
        private bool fHandled = false;

        public iGScrollBarCustomButtonDrawEventArgs(Graphics graphics, Rectangle bounds, int index, iGControlState state)
        {
            fGraphics = graphics;
            fBounds = bounds;
            fIndex = index;
            fState = state;
        }

        public Graphics Graphics
        {
            get { return fGraphics; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
        }

        public int Index
        {
            get { return fIndex; }
        }

        public iGControlState State
        {
            get { return fState; }
        }

        public bool Handled
        {
            get { return fHandled; }
            set { fHandled = value; }
        }
    }

    public class iGScrollBarCustomButtonMouseDownUpEventArgs : EventArgs
    {
        /// <summary>
        /// Index and button, both readonly; the same class serves both down and up, so it cannot
        /// tell them apart.
        /// </summary>
        private readonly int fIndex;
        private readonly MouseButtons fButton;

        public iGScrollBarCustomButtonMouseDownUpEventArgs(int index, MouseButtons button)
        {
            fIndex = index;
            fButton = button;
        }

        public int Index
        {
            get { return fIndex; }
        }

        public MouseButtons Button
        {
            get { return fButton; }
        }
    }

    public class iGScrollBarCustomButtonMouseEnterLeaveEventArgs : EventArgs
    {
        /// <summary>
        /// Only the button index, readonly; the same class serves both enter and leave.
        /// </summary>
        private readonly int fIndex;

        public iGScrollBarCustomButtonMouseEnterLeaveEventArgs(int index)
        {
            fIndex = index;
        }

        public int Index
        {
            get { return fIndex; }
        }
    }

    public class iGScrollBarCustomButtonMouseMoveEventArgs : EventArgs
    {
        /// <summary>
        /// Coordinates are kept as two separate ints rather than a Point; new Point(e.X, e.Y)
        /// rebuilds one when needed.
        /// </summary>
        private readonly int fIndex;
        private readonly int fX;
        private readonly int fY;

        public iGScrollBarCustomButtonMouseMoveEventArgs(int index, int x, int y)
        {
            fIndex = index;
            fX = x;
            fY = y;
        }

        public int Index
        {
            get { return fIndex; }
        }

        public int X
        {
            get { return fX; }
        }

        public int Y
        {
            get { return fY; }
        }
    }

    /// <summary>
    /// The scroll bar takes the NewValue a handler leaves.
    /// </summary>
    public class iGScrollBarValueChangingEventArgs : EventArgs
    {
        /// <summary>
        /// OldValue is fixed, while NewValue can be replaced. With OldValue 10 and NewValue 25, a
        /// handler setting NewValue = Math.Min(NewValue, 20) leaves 20 on the object. Nothing here
        /// clamps the value, so a negative write is stored too.
        /// </summary>
        private readonly int fOldValue;
        private int fNewValue;

        public iGScrollBarValueChangingEventArgs(int oldValue, int newValue)
        {
            fOldValue = oldValue;
            fNewValue = newValue;
        }

        public int OldValue
        {
            get { return fOldValue; }
        }

        public int NewValue
        {
            get { return fNewValue; }
            set { fNewValue = value; }
        }
    }

    public class iGScrollEventArgs : EventArgs
    {
        /// <summary>
        /// ScrollEventType is the WinForms enumeration such as SmallIncrement or ThumbTrack. All
        /// three values are readonly, so this is for observation only.
        /// </summary>
        private readonly ScrollEventType fType;
        private readonly int fOldValue;
        private readonly int fNewValue;

        public iGScrollEventArgs(ScrollEventType type, int oldValue, int newValue)
        {
            fType = type;
            fOldValue = oldValue;
            fNewValue = newValue;
        }

        public ScrollEventType Type
        {
            get { return fType; }
        }

        public int OldValue
        {
            get { return fOldValue; }
        }

        public int NewValue
        {
            get { return fNewValue; }
        }
    }

    internal class AfterDropDownHideEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data. The class and its constructor are internal, so only code in this
        /// assembly can create it or attach handlers typed with it.
        /// </summary>
        internal AfterDropDownHideEventArgs()
        {
        }
    }

    internal class HandleDestroyedEventArgs : EventArgs
    {
        /// <summary>
        /// Like the drop-down arguments, an empty internal marker: the handler learns only that the
        /// event happened.
        /// </summary>
        internal HandleDestroyedEventArgs()
        {
        }
    }

    /// <summary>
    /// One object is reused for every row and footer cell of a totals calculation, so the grid
    /// writes the fields directly before each raise.
    /// </summary>
    public class iGIncludeRowInTotalsCalculationEventArgs : EventArgs
    {
        /// <summary>
        /// The fields are internal and not readonly, so code in this assembly can write them
        /// directly while the public properties read the same storage. A handler always sees the
        /// values written last.
        /// </summary>
        internal int fRowIndex;
        internal int fColIndex;
        internal int fFooterRowIndex;
        /// <summary>
        /// The true initializer applies only once, at construction. If the object is refilled and
        /// raised again, a false left by an earlier handler stays unless the writing code sets this
        /// field back to true.
        /// </summary>
        internal bool fDoDefault = true;

        public iGIncludeRowInTotalsCalculationEventArgs(int rowIndex, int colIndex, int footerRowIndex)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
            fFooterRowIndex = footerRowIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }

        public int FooterRowIndex
        {
            get { return fFooterRowIndex; }
        }

        public bool DoDefault
        {
            get { return fDoDefault; }
            set { fDoDefault = value; }
        }
    }

    /// <summary>
    /// The mouse data of the edit text box, with the cell being edited.
    /// </summary>
    public class iGTextBoxMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// Extends MouseEventArgs, so a handler gets Button, Clicks, X, Y, Delta and Location
        /// exactly as for a standard mouse event, plus the two cell indexes.
        /// </summary>
        private readonly int fRowIndex;
        private readonly int fColIndex;

        /// <summary>
        /// The base call reads five values from e before the body runs, so passing a null e throws
        /// NullReferenceException. The new object keeps only those five values, not a reference to
        /// e; Location is rebuilt by the base from X and Y.
        /// </summary>
        public iGTextBoxMouseEventArgs(int rowIndex, int colIndex, MouseEventArgs e)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex; }
        }
    }
}
