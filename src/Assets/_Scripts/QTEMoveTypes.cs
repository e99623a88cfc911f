public enum QTEMoveTypes
{
	Regular,
	Special,
	Tapping
}
