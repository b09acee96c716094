/*
 * Holds three public string fields. img starts as an empty string, while line and name start as
 * null.
 */
namespace TalviDor.Models
{
	public class MServicesIP
	{
		public string line;

		public string name;

		public string img = "";
	}
}
