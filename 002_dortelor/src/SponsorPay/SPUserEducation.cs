namespace SponsorPay
{
	/// <summary>Educational attainment of the user, if provided via SponsorPay.SPUser</summary>
	public enum SPUserEducation
	{
		/// <summary>
		/// other is the zero value, so an unset education field reads as other.
		/// </summary>
		other,
		none,
		high_school,
		in_college,
		some_college,
		associates,
		bachelors,
		masters,
		doctorate
	}
}
