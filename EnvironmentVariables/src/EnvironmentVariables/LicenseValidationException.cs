/*
 * Exception thrown when the current license does not allow analysing data from an instrument; its
 * message is always the same fixed text.
 */
using System;
using System.Linq;


namespace EnvironmentVariables
{
	public class LicenseValidationException : Exception
	{
		public LicenseValidationException(string filePath) : base("Your current licenses prohibits you from analysing data from this Instrument using Spectronaut.\nPlease contact Fensatix in order to upgrade your license")
		{

		}
	}
}
