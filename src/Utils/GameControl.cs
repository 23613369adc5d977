using System;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using System.Xml.Serialization;

namespace MathPanic.Utils
{
    /// <summary>
    /// Shared state for the controlling pad, vibration and the high-score file.
    /// </summary>
    public static class GameControl
    {

        /// <summary>
        /// Set on the start screen to the last pad that pressed Start. Vibration and menu buttons
        /// use it.
        /// </summary>
        public static PlayerIndex ControllingPlayer = PlayerIndex.One;

        static int totalScore; // tally of player score
        static int levelIndex = -1;
        static bool isVibrating = false; // Start/stop for player vibrations

        /// <summary>
        /// ".txt" is appended to this name, giving highscores.lst.txt under Content/SavedFiles.
        /// </summary>
        public static string HighScoresFilename = "highscores.lst"; // file names for saving high score list


        /// <summary>
        /// Save high scores to a file given the list of highscores and the file name.
        /// </summary>
        /// <param name="data">Data structure of high scores</param>
        /// <param name="filename">NAme of file to save as</param>
        public static void SaveHighScores(HighScoreData data, string filename)
        {
            // Relative to the working directory. FileMode.Create replaces an existing file and
            // throws if the folder is missing.
            string saveName = string.Format(@"Content/SavedFiles/{0}.txt", filename);

            // Create the file
            FileStream fileStream = File.Open(saveName, FileMode.Create);

            // The finally block closes the file even if serializing throws.
            try
            {
                // Convert the object to XML data and put it in the stream
                XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
                serializer.Serialize(fileStream, data);
            }
            finally
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// Load high scores from a file given
        /// a filename
        /// </summary>
        /// <param name="filename">File to use</param>
        /// <returns>High score data structure</returns>
        public static HighScoreData LoadHighScores(string filename)
        {
            HighScoreData data;

            // FileMode.Open throws if the file is absent, so InitHighScores must run first.
            string readName = string.Format(@"Content/SavedFiles/{0}.txt", filename);

            // Open the file
            FileStream fileStream = File.Open(readName, FileMode.Open, FileAccess.Read);

            try
            {
                // Read the data from the file
                XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
                data = (HighScoreData)serializer.Deserialize(fileStream);
            }
            finally
            {
                fileStream.Close();
            }

            return data;
        }

        /// <summary>
        /// Create a new high score text file ONLY IF NONE EXISTS
        /// </summary>
        internal static void InitHighScores()
        {
            string readName = string.Format(@"Content/SavedFiles/{0}.txt", GameControl.HighScoresFilename);

            // An existing list is never overwritten.
            if (!File.Exists(readName))
            {
                // Seeds five entries with scores 1 to 5 and level 1.
                HighScoreData data = new HighScoreData(5);
                data.PlayerName[0] = "Alex"; data.Level[0] = 1; data.Score[0] = 1;
                data.PlayerName[1] = "Blake"; data.Level[1] = 1; data.Score[1] = 2;
                data.PlayerName[2] = "Casey"; data.Level[2] = 1; data.Score[2] = 3;
                data.PlayerName[3] = "Drew"; data.Level[3] = 1; data.Score[3] = 4;
                data.PlayerName[4] = "Emery"; data.Level[4] = 1; data.Score[4] = 5;
                GameControl.SaveHighScores(data, GameControl.HighScoresFilename);
            }
        }

        /// <summary>
        /// push a high score to the top of the order based on given score
        /// </summary>
        /// <param name="playerName">Name of player</param>
        /// <param name="playerScore">Score reached</param>
        /// <param name="playerLevel">Level reached</param>
        internal static void SaveHighScore(string playerName, int playerScore, int playerLevel)
        {
            // Reads the list from disk, changes it and writes it back.
            HighScoreData highScores = GameControl.LoadHighScores(GameControl.HighScoresFilename);

            int bumpToHere = -1;
            // start at first entry of highscore list (using "Count")
            for (int i = 0; i < highScores.Count; i++)
            {
                // Inserts at the first entry with a strictly lower score, so a tie does not
                // displace. E.g. [50, 40, 30, 20, 10] with 35 goes at index 2.
                if (playerScore > highScores.Score[i])
                {
                    bumpToHere = i;
                    break;
                }

            }
            // if highscore value exceeds new value at "bumpToHere"
            // then push all list down one and put new value in "bumpToHere", otherwise, don't save

            // same startup code as initial high score file creation
            if (bumpToHere > -1)
            {
                // Works bottom-up so each entry is copied before it is overwritten. The last entry
                // falls off.
                for (int i = highScores.Count - 1; i > bumpToHere; i--)
                {
                    // bump!
                    highScores.PlayerName[i] = highScores.PlayerName[i - 1];
                    highScores.Score[i] = highScores.Score[i - 1];
                    highScores.Level[i] = highScores.Level[i - 1];
                }

                // insert new value and save
                highScores.PlayerName[bumpToHere] = playerName;
                highScores.Score[bumpToHere] = playerScore;
                // Stored one above the level passed in, e.g. 3 is saved as 4.
                highScores.Level[bumpToHere] = playerLevel + 1;
                // Written only when the score made the list.
                GameControl.SaveHighScores(highScores, GameControl.HighScoresFilename);
            }

        }

        /// <summary>
        /// Also clears the flag; HaltVibrations only zeroes the motors.
        /// </summary>
        internal static void StopVibrations()
        {
            HaltVibrations();
            IsVibrating = false;
        }

        internal static void HaltVibrations()
        {
            GamePad.SetVibration(GameControl.ControllingPlayer, 0, 0);
        }

        internal static void StartVibrations()
        {
            // Gentle rumble: 0.05 on each motor, within the 0–1 range.
            StartVibrationsSet(0.05f, 0.05f);
        }

        internal static void StartVibrationsSet(float leftMotor, float rightMotor)
        {
            // Targets whichever pad is ControllingPlayer at the time of the call.
            GamePad.SetVibration(GameControl.ControllingPlayer, leftMotor, rightMotor);
            GameControl.IsVibrating = true;
        }

        /// <summary>
        /// Gets or sets whether the controlling player's gamepad is vibrating
        /// </summary>
        public static bool IsVibrating
        {
            get { return isVibrating; }
            set { isVibrating = value; }
        }
    }


}
