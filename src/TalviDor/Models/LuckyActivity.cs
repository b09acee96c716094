namespace TalviDor.Models
{
	/// <summary>
	/// One lucky activity: its title and content images and the page it leads to.
	/// </summary>
	public class LuckyActivity
	{
		public string titleImageUrl;

		public string contentImageUrl;

		public string forwardUrl;
	}
}
