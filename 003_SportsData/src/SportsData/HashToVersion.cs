using System;
using System.Collections.Generic;

namespace SportsData
{
	public static class HashToVersion
	{ 
		public static string ConvertValue(string SportsDataLibHash)
		{
			// Returned as is for a null or empty hash.
			string returnString = "0000.0000.0000.0000";
			if (!String.IsNullOrEmpty(SportsDataLibHash))
			{
				// build eight digit number from a 64 bit uint
				int desiredLength = 16;
				
				// byte array from base 64 string
				Byte[] shaBytes = Convert.FromBase64String(SportsDataLibHash);
				
				// get uint64 out of the byte array
				ulong hashNumber = (BitConverter.ToUInt64(shaBytes, 0));
				
				// put in padded (if needed) string format of uint64
				returnString = String.Format("{0}", hashNumber.ToString("D" + desiredLength));
				
				// Take the padded string seperate it by periods with 4 digits each
				List<string> hashVersionList = new List<string>();
				int chars = 4;
				for (int i = 0; i < desiredLength; i+=chars)
				{
					// Splits into four groups of four digits, as in "1234.5678.9012.3456".
					hashVersionList.Add(returnString.Substring(i, chars));
				}
				
				returnString = string.Join(".", hashVersionList.ToArray());
			}
			
			return returnString;
		}
	}
}
