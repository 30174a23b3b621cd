using System.Collections.Generic;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// Named template fields: ReplaceParams puts each field's value in place of {Name} in a text.
    /// </summary>
    public class HVExtendedProperties : Dictionary<string, string>
    {
        public string ReplaceParams(string text)
        {
            if (text == null)
            {
                return null;
            }
            foreach (KeyValuePair<string, string> item in this)
            {
                text = text.Replace("{" + item.Key + "}", item.Value);
            }
            return text;
        }
    }
}
