/*
 * Exception type that only passes its message on to the base Exception.
 */
using System;

namespace KitFilePackageManagement.FileFormatVersions
{
	public class VersionNotSupportedException : Exception
	{
		public VersionNotSupportedException(string message) : base(message)
		{
		}
	}
}
