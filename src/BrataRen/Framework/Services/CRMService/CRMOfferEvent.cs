/*
 * Lists the two kinds of change an offer event can report: update or expiry.
 */
namespace BrataRen.Framework.Services.CRMService
{
    public enum CRMOfferEvent
    {
        Update,
        Expire
    }
}
