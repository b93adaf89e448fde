/*
 * Carries the user and the block action into the block-or-report dialog, under the popup name that
 * the report dialog later removes from the queue.
 */
using System;

public class ModalBlockOrReportDefinition : ModalDialogDefinition
{
    public readonly GGUserModel friend;
    public readonly Action onBlockAction;

    public ModalBlockOrReportDefinition(GGUserModel friend, Action onBlockAction) : base("Modal_BlockOrReport")
    {
        this.friend = friend;
        this.onBlockAction = onBlockAction;
    }
}
