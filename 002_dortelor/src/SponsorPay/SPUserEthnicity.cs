/*
 * Public enum of nine lowercase values numbered by declaration order, so other, the last member,
 * is 8.
 */
namespace SponsorPay
{
	public enum SPUserEthnicity
	{
		asian,
		black,
		hispanic,
		indian,
		middle_eastern,
		native_american,
		pacific_islander,
		white,
		other
	}
}
