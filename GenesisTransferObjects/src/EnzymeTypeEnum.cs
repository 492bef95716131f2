/*
 * Declares three enzyme choices, Trypsin, semiTrypsin and TrypsinP, valued zero to two.
 */
using ProteomicsTransferObjects;

namespace Genesis.TransferObjects
{
	public enum EnzymeTypeEnum 
	{
		Trypsin,semiTrypsin,TrypsinP
	}
}
