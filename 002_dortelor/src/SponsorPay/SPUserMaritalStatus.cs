/*
 * Public enum of five lowercase values, numbered 0 to 4 by declaration order.
 */
namespace SponsorPay
{
	public enum SPUserMaritalStatus
	{
		single,
		relationship,
		married,
		divorced,
		engaged
	}
}
