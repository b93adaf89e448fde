/*
 * Carries the reporting service's user state into the report-received warning dialog, which reads
 * the reason from it.
 */
using BrataRen.Framework.Services.Velvinex;


public class ModalReportReceivedDefinition : ModalDialogDefinition
{
    public readonly UserStateData userStateData;

    public ModalReportReceivedDefinition(UserStateData userStateData) : base("Modal_ReportReceived")
    {
        this.userStateData = userStateData;
    }
}
