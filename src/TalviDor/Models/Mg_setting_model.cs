namespace TalviDor.Models
{
	/// <summary>
	/// MG game setting row (mg_setting), every field kept as a string like Pt_setting_model.
	/// item_id and app_id are what MG/MGPlayForward takes as Item_ID and App_ID.
	/// </summary>
	public class Mg_setting_model
	{
		public string mg_id;

		public string mg_type;

		public string item_id;

		public string app_id;

		public string mg_name;

		public string mg_url;

		public string mg_menu_code;

		public string is_new;

		public string is_hot;

		public string status;

		public string mg_sort;

		public string click_count;
	}
}
