/// <summary>
/// Where Billing stands: not yet started, ready to sell, or failed to start this session.
/// </summary>
public enum BillingStateID
{
	Uninitialized,
	Ready,
	Error
}
