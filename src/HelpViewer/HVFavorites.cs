using System;
using System.IO;
using System.Xml.Serialization;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// A favorite topic. Two items are equal when they name the same topic of the same help file,
    /// whatever their titles (a renamed favorite is still the same topic).
    /// </summary>
    public class HVFavoritesItem
    {
        public string HelpFileName { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }

        public override bool Equals(object obj)
        {
            HVFavoritesItem item = obj as HVFavoritesItem;
            return item != null
                && string.Equals(HelpFileName, item.HelpFileName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Url, item.Url, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(HelpFileName ?? "")
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Url ?? "");
        }
    }

    /// <summary>
    /// Reads and writes the favorites file of a help library.
    /// </summary>
    public static class HVFavoritesSerializer
    {
        static readonly XmlSerializer fSerializer = new XmlSerializer(typeof(HVFavoritesItem[]));

        public static void Serialize(string path, HVFavoritesItem[] items)
        {
            using (FileStream fs = File.Create(path))
            {
                fSerializer.Serialize(fs, items);
            }
        }

        /// <summary>
        /// A missing file gives no items.
        /// </summary>
        public static HVFavoritesItem[] Deserialize(string path)
        {
            if (!File.Exists(path))
            {
                return new HVFavoritesItem[0];
            }
            using (FileStream fs = File.OpenRead(path))
            {
                return (HVFavoritesItem[])fSerializer.Deserialize(fs);
            }
        }
    }
}
