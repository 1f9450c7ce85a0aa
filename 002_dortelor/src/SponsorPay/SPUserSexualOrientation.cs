/*
 * Public enum of four lowercase values; unknown is last, with value 3.
 */
namespace SponsorPay
{
	public enum SPUserSexualOrientation
	{
		straight,
		bisexual,
		gay,
		unknown
	}
}
