/*
 * Carries a string of approver names and a flag saying whether approval happened.
 */
namespace track.application.Dtos.Helpers
{
    public class ApprovalInfoDto
    {
        public string ApprovedByNames { get; set; }
        public bool HasApproved { get; set; }
    }
}
