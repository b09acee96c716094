/*
 * Holds one settings row as thirteen public string fields, so flags such as is_new, is_hot and
 * status, and numbers such as pt_sort, arrive as text.
 */
namespace TalviDor.Models
{
	public class Pt_setting_model
	{
		public string pt_id;

		public string pt_code;

		public string pt_url;

		public string pt_name;

		public string pt_language;

		public string pt_menu_code;

		public string play_code;

		public string play_name;

		public string is_new;

		public string is_hot;

		public string status;

		public string pt_sort;

		public string click_count;
	}
}
