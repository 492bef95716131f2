/*
 * Declares a COM import interface, bound by its fixed GUID and inheriting four earlier interface
 * versions, through which callers open a raw data file, query run and instrument metadata, and
 * pull scan and chromatogram data. Each method is dispatched by its DispId rather than by name,
 * and results come back through ref parameters instead of return values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSFileReaderLib
{
		/// <summary>
		/// TypeIdentifier marks this as an embedded interop type, so the runtime matches it to the
		/// COM interface by its GUID rather than by assembly.
		/// </summary>
		[ComImport]
		[TypeIdentifier]
		[Guid("06F53853-E43C-4F30-9E5F-D1B3668F0C3C")]
		public interface IXRawfile5 : IXRawfile4, IXRawfile3, IXRawfile2, IXRawfile
		{
			[DispId(1)]
			void Open([MarshalAs(UnmanagedType.BStr)] string szFileName);
			[DispId(2)]
			void Close();
			[DispId(6)]
			void GetCreationDate(ref DateTime pCreationDate);
			[DispId(9)]
			void GetErrorCode(ref int pnErrorCode);
			[DispId(34)]
			void SetCurrentController(int nControllerType, int nControllerNumber);
			[DispId(40)]
			void GetMassResolution(ref double pdMassResolution);
			[DispId(45)]
			void GetStartTime(ref double pdStartTime);
			[DispId(46)]
			void GetEndTime(ref double pdEndTime);
			[DispId(54)]
			void GetSampleVolume(ref double pdSampleVolume);
			[DispId(57)]
			void GetInjectionVolume(ref double pdInjectionVolume);
			[DispId(60)]
			void GetInstrumentDescription([MarshalAs(UnmanagedType.BStr)] ref string pbstrInstrumentDescription);
			[DispId(66)]
			void GetInjectionAmountUnits([MarshalAs(UnmanagedType.BStr)] ref string pbstrInjectionAmountUnits);
			[DispId(67)]
			void GetSampleVolumeUnits([MarshalAs(UnmanagedType.BStr)] ref string pbstrSampleVolumeUnits);
			[DispId(69)]
			void ScanNumFromRT(double dRT, ref int pnScanNumber);
			[DispId(70)]
			void RTFromScanNum(int nScanNumber, ref double pdRT);
			/// <summary>
			/// pnScanNumber is passed by ref, and the mass list and peak flags come back as COM
			/// VARIANTs in the object references, with pnArraySize receiving their length;
			/// bCentroidResult is an int rather than a bool.
			/// </summary>
			[DispId(73)]
			void GetMassListFromScanNum(ref int pnScanNumber, [MarshalAs(UnmanagedType.BStr)] string bstrFilter, int nIntensityCutoffType, int nIntensityCutoffValue, int nMaxNumberOfPeaks, int bCentroidResult, ref double pdCentroidPeakWidth, [MarshalAs(UnmanagedType.Struct)] ref object pvarMassList, [MarshalAs(UnmanagedType.Struct)] ref object pvarPeakFlags, ref int pnArraySize);
			[DispId(78)]
			void IsCentroidScanForScanNum(int nScanNumber, ref int pbIsCentroidScan);
			[DispId(86)]
			void GetTrailerExtraForScanNum(int nScanNumber, [MarshalAs(UnmanagedType.Struct)] ref object pvarLabels, [MarshalAs(UnmanagedType.Struct)] ref object pvarValues, ref int pnArraySize);
			/// <summary>
			/// Start and end times are ref, so both are supplied and may be written back;
			/// chromatogram points and peak flags arrive as VARIANTs sized by pnArraySize.
			/// </summary>
			[DispId(96)]
			void GetChroData(int nChroType1, int nChroOperator, int nChroType2, [MarshalAs(UnmanagedType.BStr)] string bstrFilter, [MarshalAs(UnmanagedType.BStr)] string bstrMassRanges1, [MarshalAs(UnmanagedType.BStr)] string bstrMassRanges2, double dDelay, ref double pdStartTime, ref double pdEndTime, int nSmoothingType, int nSmoothingValue, [MarshalAs(UnmanagedType.Struct)] ref object pvarChroData, [MarshalAs(UnmanagedType.Struct)] ref object pvarPeakFlags, ref int pnArraySize);
			[DispId(100)]
			void GetInstName([MarshalAs(UnmanagedType.BStr)] ref string pbstrInstName);
			[DispId(101)]
			void GetInstModel([MarshalAs(UnmanagedType.BStr)] ref string pbstrInstModel);
			[DispId(102)]
			void GetInstSerialNumber([MarshalAs(UnmanagedType.BStr)] ref string pbstrInstSerialNumber);
			[DispId(103)]
			void GetInstSoftwareVersion([MarshalAs(UnmanagedType.BStr)] ref string pbstrInstSoftwareVersion);
			[DispId(104)]
			void GetInstHardwareVersion([MarshalAs(UnmanagedType.BStr)] ref string pbstrInstHardwareVersion);
			[DispId(137)]
			void GetMSOrderForScanNum(int nScan, ref int pnMSOrder);
			[DispId(138)]
			void GetPrecursorMassForScanNum(int nScan, int lMSOrder, ref double pdMass);
		}
}
