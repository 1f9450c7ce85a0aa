/*
 * Plain year, month and day that converts to and from DateTime; the default constructor gives 1
 * January 1970.
 */
namespace SportsData
{
	using System;
	
	public class SportsDate
	{
		public int year;
		public int month;
		public int day;
		
		public SportsDate()
		{
			year = 1970;
			month = 1;
			day = 1;
		}
		
		/// <summary>
		/// The time of day is dropped.
		/// </summary>
		public SportsDate(DateTime date){
			year = date.Year;
			month = date.Month;
			day = date.Day;
		}
		
		public DateTime getDateTime()
		{
			return new DateTime(year, month, day);
		}
	}
}
