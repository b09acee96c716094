/*
 * Carries the values posted by a withdrawal form, all as strings.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using BraveNo.Common;
using BraveNo.Entity;
namespace TalviDor.Models.ViewModel
{
    public class WithdrawModel
    {
        /// <summary>
        /// flag, controller and action travel with the form data, and this class does nothing with
        /// them.
        /// </summary>
        public string flag
        {
            get;
            set;
        }

        public string controller
        {
            get;
            set;
        }

        public string action
        {
            get;
            set;
        }

        /// <summary>
        /// money is text, so whoever handles the form must parse and check the amount.
        /// </summary>
        public string money
        {
            get;
            set;
        }

        public string secpass
        {
            get;
            set;
        }
    }
}
