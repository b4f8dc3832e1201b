/*
 * Carries an error code and message plus two flags for view loading and for skipping later actions
 * after a question.
 */
using CylaLia.Client.Net.Models.Enums;
using System.ComponentModel;

namespace CylaLia.Client.Net.Models
{
    public class Status
    {
        /// <summary>
        /// DefaultValue does not set Code; a new Status holds the enum's zero value until Code is
        /// assigned.
        /// </summary>
        [DefaultValue(ErrorCode.None)]
        public ErrorCode Code { get; set; }
        public string Message { get; set; }
        public bool viewLoaded { get; set; }
        public bool IgnoreNextActionsAfterQuestion { get; set; }
    }
}
