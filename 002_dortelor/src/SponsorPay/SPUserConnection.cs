/*
 * Public enum of two connection values, numbered 0 and 1 in declaration order.
 */
namespace SponsorPay
{
	public enum SPUserConnection
	{
		wifi,
		three_g
	}
}
