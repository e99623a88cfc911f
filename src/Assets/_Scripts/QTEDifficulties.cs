public enum QTEDifficulties
{
	Easy,
	Medium,
	Hard
}
