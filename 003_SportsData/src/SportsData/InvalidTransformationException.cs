/*
 * Exception raised when a requested change to game state cannot be applied, such as a pool missing
 * a requested rank or template.
 */
using dortelor.tech;
using System;

namespace SportsData
{
	public class InvalidTransformationException : Exception 
	{
        public InvalidTransformationException() : base()
		{
		}

		public InvalidTransformationException(string message) : base(message)
		{
		}

		public InvalidTransformationException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
