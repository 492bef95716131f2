/*
 * Maps a nullable bool to TriStateBool: null becomes UNKNOWN, true becomes TRUE, false becomes
 * FALSE.
 */
namespace System
{
	public static class TriStateBoolMethods
	{
		public static TriStateBool Parse( bool? value )
		{
			if ( value == null)
			{
				return TriStateBool.UNKNOWN;
			}
			else if (value == true)
			{
				return TriStateBool.TRUE;
			}

			return TriStateBool.FALSE;
		}
	}
}
