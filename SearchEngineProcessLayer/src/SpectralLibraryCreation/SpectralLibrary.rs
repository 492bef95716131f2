REPORTSCHEMA	Spectral%20Library	Kit	True
COLUMN	Proteins	Proteins	Proteins	True
COLUMN	ProteinGroups	ProteinGroups	Protein%20Groups	True
COLUMN	StrippedSequence	StrippedSequence	Stripped%20Sequence	True
COLUMN	ModifiedSequence	ModifiedSequence	Modified%20Sequence	True
COLUMN	Precursor	Precursor	Precursor	True
COLUMN	PrecursorCharge	PrecursorCharge	Precursor%20Charge	True
COLUMN	FragmentCharge	FragmentCharge	Fragment%20Charge	True
COLUMN	FragmentMz	FragmentMz	Fragment%20m%2Fz	True
COLUMN	RelativeIntensity	RelativeIntensity	Relative%20Intensity	True
FILTER	ExcludedFromAssayFilter	True	WHERE_MISC
