/*
 * Public enum of three lowercase values, numbered 0 to 2 by declaration order.
 */
namespace SponsorPay
{
	public enum SPUserGender
	{
		male,
		female,
		other
	}
}
