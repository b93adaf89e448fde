/*
 * Carries the user to report into the report dialog, under the popup name "Modal_Report".
 */
using BrataRen.MergeDragons;

public class ModalReportDefinition : ModalDialogDefinition
{
    public readonly GGUserModel friend;

    public ModalReportDefinition(GGUserModel friend) : base("Modal_Report")
    {
        this.friend = friend;
    }
}
