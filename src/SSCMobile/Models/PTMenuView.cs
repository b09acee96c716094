/*
 * Two identical code-and-name menu entry classes, PTMenuView and MGMenuView.
 */
using System.Web;

namespace SSCMobile.Models
{
    public class PTMenuView
    {
        public string menuCode { get; set; }
        public string menuName { get; set; }
    }

    public class MGMenuView
    {
        public string menuCode { get; set; }
        public string menuName { get; set; }
    }
}
