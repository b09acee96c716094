namespace TalviDor.Models
{
	/// <summary>
	/// One entry of the site's about texts (system_about), found by its code.
	/// </summary>
	public class SystemAbout
	{
		public string id;

		public string code;

		public string title;

		public string content;
	}
}
