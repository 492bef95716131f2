/*
 * A single shared instance holds a case-insensitive set of instrument serials. CheckSerial trims
 * the serial and throws LicenseValidationException when it is not in the set, but only while the
 * restriction flag is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EnvironmentVariables
{
	public class TELVOTROSerialController
	{
		/// <summary>
		/// False and never changed here, so CheckSerial as written does not throw.
		/// </summary>
		private static bool ENABLE_SERIALRESTRICTION = false;
		private static TELVOTROSerialController instance = null;

		private static readonly string BAGHEERA = "Exactive Series slot #1";
		private static readonly string CHEETAH = "Exactive Series slot #2498";
		private static readonly string DODO = "FSN20185";
		private static readonly string AGHALI = "TQU02559";

		HashSet<string> serials = new HashSet<string> (StringComparer.OrdinalIgnoreCase);

		private TELVOTROSerialController()
		{
			serials.Add (BAGHEERA);
			serials.Add (CHEETAH);
			serials.Add (DODO);
		}

		public static TELVOTROSerialController getInstance()
		{
			if (instance == null) {
				instance = new TELVOTROSerialController ();
			}
			return instance;
		}

		public void CheckSerial( string filePath,  string sn)
		{
			if ( ENABLE_SERIALRESTRICTION
				&& ! serials.Contains( sn.Trim()))
			{
				throw new LicenseValidationException( filePath );
			}
		}
	}
}
