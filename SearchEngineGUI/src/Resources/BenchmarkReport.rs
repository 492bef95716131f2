REPORTSCHEMA	Benchmark%20Report	Normal	True
COLUMN	ExperimentName	ExperimentName	Experiment	True
COLUMN	RunName	RunName	Run	True
COLUMN	StrippedSequence	StrippedSequence	Sequence	True
COLUMN	PrecursorCharge	PrecursorCharge	Precursor%20Charge	True
COLUMN	Score	Score	Score	True
