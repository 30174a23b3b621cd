namespace EvteRio.HelpViewer
{
    /// <summary>
    /// Common items for template application.
    /// These are added to environment items from system processings.
    /// </summary>
    public class HVCommonTemplateFields : HVExtendedProperties
    {
        public HVCommonTemplateFields(HVMainForm mainForm)
        {
            this["AppName"] = "pelvoRia Help Viewer";
            // The help title is taken from the currently loaded help file path.
            this["HelpTitle"] = mainForm.GetHelpFileTitle(mainForm.HelpFilePath);
        }
    }


	public class HVCommonTopicTemplateFields : HVCommonTemplateFields
	{
		public HVCommonTopicTemplateFields(HVMainForm mainForm) : base(mainForm)
		{
			// This is null when there is no browser or it has no document loaded yet.
			this["TopicTitle"] = mainForm.WebBrowser?.Document?.Title;
		}
	}


    /// <summary>
    /// Items for the final Html page.
    /// For creating Html from xml-topic.
    /// </summary>
    public class HVHtmlPageTemplateFields : HVCommonTopicTemplateFields
    {
        public HVHtmlPageTemplateFields(HVMainForm mainForm) : base(mainForm)
        {
           // The injected script calls InitWebPage on the browser's scripting object, so the page
           // relies on that object being set on the browser.
           this["UseDefaultStyles"] = "<script>window.external.InitWebPage();</script>";
        }
    }
}
