namespace MathPanic.Utils
{
    /// <summary>
    /// Structure to hold high scores; for SERIALIZABLE SAVING as strings.
    /// </summary>
    public struct HighScoreData
    {
        /// <summary>
        /// PlayerName, Score and Level are parallel arrays sharing one index. Count matches their
        /// length. Public fields so XmlSerializer writes them.
        /// </summary>
        public string[] PlayerName;
        public int[] Score;
        public int[] Level;
        public int Count;

        /// <summary>
        /// Constructor to build a list of highscores with "count" number of highscores
        /// </summary>
        /// <param name="count"></param>
        public HighScoreData(int count)
        {
            PlayerName = new string[count];
            Score = new int[count];
            Level = new int[count];
            Count = count;
        }
    }
}
