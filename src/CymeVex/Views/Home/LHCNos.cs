/*
 * Pairs a name string with a nos string, without validation.
 */
namespace CymeVex.Views.Home
{
    public class LHCNos
    {
        public string name { get; set; }
        public string nos { get; set; }
    }
}
