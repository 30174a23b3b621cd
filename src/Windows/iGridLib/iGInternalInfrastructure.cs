using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.CompilerServices;

// The name iGInternalInfrastructure is used three ways by the grid's files: as the namespace
// EvteRio.Windows.iGridLib.iGInternalInfrastructure (iGrid.TreeLinesCustomDrawAndEditRequests.cs,
// iGrid.MergedCellsAndMouseDispatch.cs), as a namespace at the global level (the usings outside
// the namespace block of iGrid.GroupBox.cs and iGrid.Header.cs), and as a class with static
// members inside iGrid (iGrid.cs, iGrid.SortingAndGrouping.cs). A class nested in iGrid hides the
// namespace of the same name inside iGrid code; each place gets an iGSerializeManager, all of
// them the one below.

namespace EvteRio.Windows.iGridLib.iGInternalInfrastructure
{
    /// <summary>
    /// Design-time serialization of the grid's sub-objects through their property descriptors.
    /// </summary>
    internal class iGSerializeManager
    {
        protected iGSerializeManager()
        {
        }

        /// <summary>
        /// True when any property of the object differs from its default. A read-only property
        /// whose contents are serialized counts through its own properties (a collection when it
        /// has items).
        /// </summary>
        public static bool ShouldSerialize(object obj)
        {
            if (obj == null)
                return false;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj))
            {
                if (property.SerializationVisibility == DesignerSerializationVisibility.Hidden)
                    continue;
                if (property.IsReadOnly)
                {
                    if (property.SerializationVisibility != DesignerSerializationVisibility.Content)
                        continue;
                    // A collection is written out item by item; its default is empty.
                    object value = property.GetValue(obj);
                    ICollection collection = value as ICollection;
                    if (collection != null ? collection.Count > 0 : ShouldSerialize(value))
                        return true;
                }
                else if (property.ShouldSerializeValue(obj))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Puts each property of the object back to its default.
        /// </summary>
        public static void Reset(object obj)
        {
            if (obj == null)
                return;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj))
            {
                if (property.SerializationVisibility == DesignerSerializationVisibility.Hidden)
                    continue;
                if (property.IsReadOnly)
                {
                    if (property.SerializationVisibility != DesignerSerializationVisibility.Content)
                        continue;
                    object value = property.GetValue(obj);
                    IList list = value as IList;
                    if (list != null)
                        list.Clear();
                    else
                        Reset(value);
                }
                else if (property.CanResetValue(obj))
                    property.ResetValue(obj);
            }
        }
    }
}

namespace iGInternalInfrastructure
{
    // Found through `using iGInternalInfrastructure;` at the top of iGrid.GroupBox.cs and iGrid.Header.cs.
    internal class iGSerializeManager : global::EvteRio.Windows.iGridLib.iGInternalInfrastructure.iGSerializeManager
    {
        private iGSerializeManager()
        {
        }
    }
}

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid
    {
        internal static class iGInternalInfrastructure
        {
            internal class iGSerializeManager : global::EvteRio.Windows.iGridLib.iGInternalInfrastructure.iGSerializeManager
            {
                private iGSerializeManager()
                {
                }
            }

            private static iGCellStyle fDefaultGroupRowStyle;

            /// <summary>
            /// The style group rows get when none is set. The instance is shared: callers clone it
            /// before changing it.
            /// </summary>
            internal static iGCellStyle GetDefaultGroupRowStyle()
            {
                if (fDefaultGroupRowStyle == null)
                {
                    iGCellStyle style = new iGCellStyle();
                    style.BackColor = SystemColors.Control;
                    fDefaultGroupRowStyle = style;
                }
                return fDefaultGroupRowStyle;
            }

            /// <summary>
            /// Removes from the design container the cell styles that no grid on the design surface
            /// uses any more.
            /// </summary>
            internal static void ClearNonUsedDesignCellStyles(IReferenceService referenceService)
            {
                ClearNonUsedDesignStyles(referenceService, typeof(iGCellStyle));
            }

            /// <summary>
            /// Removes from the design container the column header styles that no grid on the
            /// design surface uses any more.
            /// </summary>
            internal static void ClearNonUsedDesignColHdrStyles(IReferenceService referenceService)
            {
                ClearNonUsedDesignStyles(referenceService, typeof(iGColHdrStyle));
            }

            private static void ClearNonUsedDesignStyles(IReferenceService referenceService, Type styleType)
            {
                // No reference service outside the designer.
                if (referenceService == null)
                    return;
                HashSet<object> visited = new HashSet<object>(ReferenceComparer.Instance);
                HashSet<object> used = new HashSet<object>(ReferenceComparer.Instance);
                foreach (object grid in referenceService.GetReferences(typeof(iGrid)))
                    CollectStyles(grid, styleType, visited, used);
                // Only styles sited in the design container are design styles.
                foreach (object style in referenceService.GetReferences(styleType))
                {
                    IComponent component = style as IComponent;
                    if (component == null || component.Site == null || used.Contains(style))
                        continue;
                    IContainer container = component.Site.Container;
                    if (container != null)
                        container.Remove(component);
                    component.Dispose();
                }
            }

            /// <summary>
            /// Walks the grid's objects (and lists of them) through their properties and gathers
            /// the styles of the given type they hold.
            /// </summary>
            private static void CollectStyles(object obj, Type styleType, HashSet<object> visited, HashSet<object> used)
            {
                if (obj == null || obj is string || obj.GetType().IsValueType || !visited.Add(obj))
                    return;
                if (styleType.IsInstanceOfType(obj))
                {
                    used.Add(obj);
                    return;
                }
                bool ownType = obj.GetType().Assembly == typeof(iGrid).Assembly;
                IEnumerable items = obj as IEnumerable;
                if (items != null && (ownType || obj is Array))
                {
                    foreach (object item in items)
                        CollectStyles(item, styleType, visited, used);
                }
                if (!ownType)
                    return;
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj))
                {
                    // Only what the designer writes out can hold a design style.
                    if (property.SerializationVisibility == DesignerSerializationVisibility.Hidden)
                        continue;
                    object value;
                    try
                    {
                        value = property.GetValue(obj);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    CollectStyles(value, styleType, visited, used);
                }
            }

            private sealed class ReferenceComparer : IEqualityComparer<object>
            {
                internal static readonly ReferenceComparer Instance = new ReferenceComparer();

                bool IEqualityComparer<object>.Equals(object x, object y)
                {
                    return ReferenceEquals(x, y);
                }

                int IEqualityComparer<object>.GetHashCode(object obj)
                {
                    return RuntimeHelpers.GetHashCode(obj);
                }
            }
        }
    }
}
