/*
 * Holds the difficulty settings for one game level: the top speed of falling guys and the ratios
 * that decide whether each bonus kind appears. A level is built either from explicit ratios or
 * from a level number that fills in preset values. The Show flags are computed from the current
 * ratios on each read, so any ratio above zero turns that kind on.
 */
namespace MathPanic.Utils
{
    public class ChallengeLevel
    {
        public int LevelNumber { get; set; } // increments each new game level
        /// <summary>
        /// A value of zero turns off the matching kind through its Show property; the presets rise
        /// to 50, 55 and 60 at level 10 and above.
        /// </summary>
        public int SpeedRatio = 0;
        public int SlowRatio = 0;
        public int ShrinkRatio = 0;
        public bool ShowShrinkers { get { return ShrinkRatio > 0; } }
        public bool ShowSuperspeeds { get { return SpeedRatio > 0; } }
        public bool ShowSlowdowns { get { return SlowRatio > 0; } }
        public const bool ShowFallingGuys = true;
        public int GuyRatio = 100;
        public int GuyMaxSpeed = 3;

        /// <summary>
        /// Explicit ratios leave GuyMaxSpeed at its field default of 3, whatever the level number.
        /// </summary>
        public ChallengeLevel(int levelNumber, int speedRatio, int slowRatio, int shrinkRatio, int guyRatio)
        {
            this.LevelNumber = levelNumber;
            this.SpeedRatio = speedRatio;
            this.SlowRatio = slowRatio;
            this.ShrinkRatio = shrinkRatio;
            this.GuyRatio = guyRatio;
        }

        # region SetRatios
        void SetRatios(int speedRatio, int slowRatio, int shrinkRatio, int guyRatio)
        {
            this.SpeedRatio = speedRatio;
            this.SlowRatio = slowRatio;
            this.ShrinkRatio = shrinkRatio;
            this.GuyRatio = guyRatio;
        }
        #endregion

        public ChallengeLevel(int levelNumber)
        {
            SetChallengePresets(levelNumber);
        }

        /// <summary>
        /// Can be called again on an existing instance to move it to another level, overwriting
        /// LevelNumber, GuyMaxSpeed and all four ratios. For example, level 4 gives GuyMaxSpeed 4
        /// and ratios 20, 25 and 30, so ShowShrinkers becomes true for the first time.
        /// </summary>
        public void SetChallengePresets(int levelNumber)
        {
            LevelNumber = levelNumber;

            // set max speed limit of falling guys
            if (levelNumber < 3)
                GuyMaxSpeed = 3;
            else if (levelNumber >= 3 && levelNumber < 5)
                GuyMaxSpeed = 4;
            else if (levelNumber >= 5 && levelNumber < 7)
                GuyMaxSpeed = 5;
            else if (levelNumber >= 7)
                GuyMaxSpeed = 6;

            // set up percentages of bonus guy types for each level
            switch (levelNumber)
            {
                case 1: SetRatios(0, 0, 0, 100); break;
                case 2: SetRatios(10, 0, 0, 100); break;
                case 3: SetRatios(15, 20, 0, 100); break;
                case 4: SetRatios(20, 25, 30, 100); break;
                case 5: SetRatios(25, 30, 35, 100); break;
                case 6: SetRatios(30, 35, 40, 100); break;
                case 7: SetRatios(35, 40, 45, 100); break;
                case 8: SetRatios(40, 45, 50, 100); break;
                case 9: SetRatios(42, 50, 55, 100); break;
                // Any number not listed, including 0, negative values and 10 and up, falls here
                // and gets the hardest ratios; the speed checks above give those below 3 a top
                // speed of 3.
                default: SetRatios(50, 55, 60, 100); break;
            }
        }
    }
}
