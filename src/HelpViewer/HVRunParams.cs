/*
 * Converts a set of optional help-viewer start settings to and from a raw attribute dictionary,
 * storing each setting as a "Name=value" string in one list under a single fixed key. EncodeToHCA
 * writes only the fields that are not null, and DecodeFromHCA reads them back with
 * case-insensitive names, so a round trip keeps every set value and leaves unset fields null.
 */
#region Using directives

using System;
using System.Collections.Generic;

#endregion // Using directives


namespace EvteRio.HelpViewer
{
	public class HVRunParams
	{

		#region *** Fields              ***
		// ------------------------------------------------------------------------

		public string HelpFileName;
		public string TopicHiddenClasses;
		public string TopicHiddenIds;
		public string OpenTopicId;
		public string OpenTopicUri;
		public bool? SelectContentsNode;
		public bool? TopicAllowJSFiles;

		// ------------------------------------------------------------------------
		#endregion // Fields

		/// <summary>
		/// Get itself from Raw HtmlHelpControl attributes
		/// </summary>
		static public HVRunParams DecodeFromHCA(Dictionary<string, List<string>> attributes)
		{
			List<string> paramStrs;
			// A dictionary without the params key yields null rather than an object with every
			// field unset.
			if (!CommonUtils.LowerKeysInHCA(attributes).TryGetValue("10tec-params", out paramStrs))
				return null;

			HVRunParams ret = new HVRunParams();

			foreach (string pStr in paramStrs)
			{
				string pStrLower;
				string val;

				// Splits at the first '=' only, so a value may contain '='; for example
				// "OpenTopicUri=a?b=c" gives the name "OpenTopicUri" and the value "a?b=c".
				int indexOfEq = pStr.IndexOf('=');
				pStrLower = pStr.Substring(0, indexOfEq).ToLower();
				val = pStr.Substring(indexOfEq + 1);

				// Names are compared in lower case, so any casing matches. Unknown names are
				// ignored, and a repeated name overwrites its earlier value.
				if (pStrLower == "helpfilename")
					ret.HelpFileName = val;
				else if (pStrLower == "opentopicid")
					ret.OpenTopicId = val;
				else if (pStrLower == "opentopicuri")
					ret.OpenTopicUri = val;
				else if (pStrLower == "selectcontentsnode")
					ret.SelectContentsNode = bool.Parse(val);
				else if (pStrLower == "topicallowjsfiles")
					ret.TopicAllowJSFiles = bool.Parse(val);
				else if (pStrLower == "topichiddenclasses")
					ret.TopicHiddenClasses = val;
				else if (pStrLower == "topichiddenids")
					ret.TopicHiddenIds = val;
			}

			return ret;
		}

		public Dictionary<string, List<string>> GetAsHCA()
		{
			Dictionary<string, List<string>> attrsTmp = new Dictionary<string, List<string>>();
			EncodeToHCA(attrsTmp);

			return attrsTmp;
		}


		/// <summary>
		/// Encode values so that they can be included in the HtmlHelpControl attributes as params
		/// and decoded with DecodeFromHCA
		/// </summary>
		public void EncodeToHCA(Dictionary<string, List<string>> attributes)
		{
			// The dictionary is cleared first, so its existing entries are lost; if every field is
			// null it ends up empty.
			attributes.Clear();

			List<string> paramStrs = new List<string>();
			if (this.HelpFileName != null)
				paramStrs.Add("HelpFileName=" + this.HelpFileName);
			if (this.TopicHiddenClasses != null)
				paramStrs.Add("TopicHiddenClasses=" + this.TopicHiddenClasses);
			if (this.TopicHiddenIds != null)
				paramStrs.Add("TopicHiddenIds=" + this.TopicHiddenIds);
			if (this.TopicAllowJSFiles != null)
				paramStrs.Add("TopicAllowJSFiles=" + this.TopicAllowJSFiles.ToString());
			if (this.SelectContentsNode != null)
				paramStrs.Add("SelectContentsNode=" + this.SelectContentsNode.ToString());
			if (this.OpenTopicId != null)
				paramStrs.Add("OpenTopicId=" + this.OpenTopicId);
			if (this.OpenTopicUri != null)
				paramStrs.Add("OpenTopicUri=" + this.OpenTopicUri);
			
			if (paramStrs.Count > 0)
				attributes["10tec-params"] = paramStrs;
		}

	}
}
