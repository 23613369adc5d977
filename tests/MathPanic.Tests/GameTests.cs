/*
 * Each test builds a fresh Game1 through GameDriver and drives it by adding keys to MonoGame's
 * held-key list and stepping frames with fixed elapsed time. It then reads private fields of Game1
 * and its SpriteManager by reflection to check state, score, lives, cues and the saved high
 * scores. The tests run one at a time because the assembly turns off parallel runs. They share
 * static state: the high-score file, Guide.IsVisible and GameControl.IsVibrating.
 * GameDriver.Dispose clears the keys and the guide flag, but not the file.
 */
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

using MathPanic.Sprites;
using MathPanic.Utils;

namespace MathPanic.Tests
{
    /// <summary>
    /// What the game offers, played through Game1 and its sprite manager as the game joins them.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Relative to the working folder, inside the Content/SavedFiles folder that GameDriver
        /// creates; tests delete it to begin with no saved scores.
        /// </summary>
        const string HighScoreFile = "Content/SavedFiles/highscores.lst.txt";

        /// <summary>
        /// A FallingSprite with 105×114 frames, 4 frames in one row at 100 ms each, cue "yow" and
        /// 10 points. A collision offset of 10 leaves an 85×94 collision rectangle at scale 1,
        /// inset 10 pixels from the frame.
        /// </summary>
        static FallingSprite Figure(GameDriver driver, Vector2 position, Vector2 speed, int answer)
        {
            return new FallingSprite(driver.Game.Content.Load<Texture2D>("Images/guySpriteSheet"),
                position, new Point(105, 114), 10, Point.Zero, new Point(4, 1), speed, 100, "yow", 10, answer);
        }

        static int CorrectAnswer(GameDriver driver)
        {
            // The answer the game expects right now, read by reflection; it changes after each
            // correct catch once the equation is redrawn.
            return (int)GameDriver.Get(driver.Sprites, "correctAnswer");
        }

        static int Lives(GameDriver driver)
        {
            // Lives are counted by the length of the manager's list of life icons, so this checks
            // the drawn icons rather than Game1's counter.
            return ((System.Collections.IList)GameDriver.Get(driver.Sprites, "livesList")).Count;
        }

        /// <summary>
        /// Only the first frame has run, so this checks what loading and the start screen set up
        /// before any input.
        /// </summary>
        [Fact]
        public void StartScreenLoadsContentPlaysMusicAndEscapeExits()
        {
            using (GameDriver driver = new GameDriver())
            {
                Assert.Equal("Start", driver.State);
                Assert.NotNull(GameDriver.Get(driver.Game, "splashTexture"));
                Assert.NotNull(GameDriver.Get(driver.Game, "scoreFont"));
                Cue music = (Cue)GameDriver.Get(driver.Game, "trackCue");
                Assert.Equal("droidmarch", music.Name);
                Assert.True(music.IsPlaying);
                Assert.False(driver.Sprites.Enabled);

                driver.Press(Keys.Escape);
                Assert.True(driver.ExitRequested);
            }
        }

        [Fact]
        public void EnterBeginsAGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);

                Assert.Equal("InGame", driver.State);
                Assert.True(driver.Sprites.Enabled);
                Assert.True(driver.Sprites.Visible);
                Assert.Equal(1, driver.Game.CurrentLevel);
                Assert.Equal(0, driver.Game.CurrentScore);
                Assert.Equal(5, Lives(driver));
                Assert.Equal(SpriteManager.MathOpSet.Addition, driver.Sprites.CurrentMathOp);
            }
        }

        [Fact]
        public void ArrowKeysSteerTheShipInsideTheScreen()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                // Pressing Enter takes two frames, so the ship may already have been updated; only
                // later moves are measured from here.
                Vector2 start = driver.Player.GetPosition;

                GameDriver.Keys.Add(Keys.Right);
                driver.Frames(10);
                GameDriver.Keys.Clear();
                // Holding Right adds speed.X each frame, so 10 frames giving 60 pixels means an X
                // speed of 6 per frame with the thumbstick at rest.
                Assert.Equal(start.X + 60, driver.Player.GetPosition.X);

                GameDriver.Keys.Add(Keys.Left);
                GameDriver.Keys.Add(Keys.Down);
                // 200 frames is far more than enough to reach the left and bottom edges, where
                // Update clamps the position.
                driver.Frames(200);
                Assert.Equal(0, driver.Player.GetPosition.X);
                // The bottom clamp is Bottom minus frameSize.Y times scale, so this expects 600
                // minus 140.
                Assert.Equal(600 - 140, driver.Player.GetPosition.Y);
            }
        }

        [Fact]
        public void CatchingAndMissingAnswersChangeScoreAndLives()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                int correct = CorrectAnswer(driver);

                // A still figure placed on the ship overlaps the ship's collision rectangle on the
                // next frame, so it is caught at once.
                driver.SpriteList.Add(Figure(driver, driver.Player.GetPosition, Vector2.Zero, correct));
                driver.Frames(1);
                // The score rises by the figure's scoreValue of 10 when it carries the correct
                // answer.
                Assert.Equal(10, driver.Game.CurrentScore);
                Assert.Contains("yow", driver.PlayingCues);
                Assert.Empty(driver.SpriteList);
                // The equation is only flagged on the catch frame; the new numbers are drawn on
                // the following frame.
                Assert.True((bool)GameDriver.Get(driver.Sprites, "updateEquation"));
                driver.Frames(1);
                Assert.False((bool)GameDriver.Get(driver.Sprites, "updateEquation"));
                // Level 1 uses addition, so the new answer must be the sum of the two operands.
                Assert.Equal((int)GameDriver.Get(driver.Sprites, "num1") + (int)GameDriver.Get(driver.Sprites, "num2"),
                    CorrectAnswer(driver));

                correct = CorrectAnswer(driver);
                driver.SpriteList.Add(Figure(driver, driver.Player.GetPosition, Vector2.Zero, correct + 1));
                driver.Frames(1);
                // A wrong catch takes the figure's 10 points away again, bringing 10 back to 0.
                Assert.Equal(0, driver.Game.CurrentScore);
                Assert.Contains("buzzer", driver.PlayingCues);

                // Starting at Y 601 and moving down, the figure is already past the 600 bottom, so
                // it leaves play on this frame without being caught.
                driver.SpriteList.Add(Figure(driver, new Vector2(105, 601), new Vector2(0, 2), correct));
                driver.Frames(1);
                // Letting the correct answer fall off costs one life, taking 5 to 4 in both
                // Game1's counter and the icon list.
                Assert.Equal(4, driver.Game.NumberLivesRemaining);
                Assert.Equal(4, Lives(driver));
                Assert.Contains("aww", driver.PlayingCues);

                // A wrong answer that falls off costs nothing.
                driver.SpriteList.Add(Figure(driver, new Vector2(105, 601), new Vector2(0, 2), correct + 1));
                driver.Frames(1);
                Assert.Equal(4, driver.Game.NumberLivesRemaining);
            }
        }

        [Fact]
        public void FiguresTurnRedNearTheBottomAndDoNotStackInALane()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                int correct = CorrectAnswer(driver);

                // The low figures begin at Y 450 and move 1 pixel a frame, so they stay near the
                // bottom; only the one carrying the correct answer is expected to turn red.
                FallingSprite low = Figure(driver, new Vector2(105, 450), new Vector2(0, 1), correct);
                FallingSprite lowWrong = Figure(driver, new Vector2(630, 450), new Vector2(0, 1), correct + 1);
                // Both figures share lane 2, 10 pixels apart, at speed 3, so the lower one would
                // otherwise be overtaken or overlapped.
                FallingSprite first = Figure(driver, new Vector2(210, 100), new Vector2(0, 3), correct + 1);
                FallingSprite second = Figure(driver, new Vector2(210, 110), new Vector2(0, 3), correct + 1);
                first.GridPosition = 2;
                second.GridPosition = 2;
                driver.SpriteList.AddRange(new Sprite[] { low, lowWrong, first, second });
                driver.Frames(2);

                Assert.Equal(Color.Red, low.SpriteColor);
                Assert.Equal(Color.White, lowWrong.SpriteColor);
                Assert.Equal(3, first.GetSpeed.Y);
                // The second figure's vertical speed is lowered to 2 through ResetSpeedY, so it
                // falls behind the first instead of stacking on it.
                Assert.Equal(2, second.GetSpeed.Y);
            }
        }

        [Fact]
        public void PowerUpsChangeTheShipUntilTheyExpire()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                SpriteManager manager = driver.Sprites;
                Vector2 at = driver.Player.GetPosition;
                Texture2D texture = driver.Game.Content.Load<Texture2D>("Images/shrinkSprites");

                // Both power-ups sit still on the ship, so they are caught on the next frame
                // alongside each other.
                driver.SpriteList.Add(new ChasingSprite(texture, at, new Point(106, 109), 10, Point.Zero,
                    new Point(3, 1), Vector2.Zero, "shrinking", manager, 20));
                driver.SpriteList.Add(new EvadingSprite(texture, at, new Point(105, 109), 10, Point.Zero,
                    new Point(4, 1), Vector2.Zero, "superspeed", manager, 0.75f, 150, 0));
                driver.Frames(1);
                Assert.False(driver.Player.IsNormalScale());
                Assert.True(driver.Player.IsFasterSpeed());
                Assert.Equal(Color.Orange, driver.Player.SpriteColor);
                Assert.Contains("superspeed", driver.PlayingCues);

                // Eleven 500 ms frames add 5.5 seconds of game time, which these assertions
                // require to be enough for both effects to run out.
                driver.Frames(11, 500);
                Assert.True(driver.Player.IsNormalScale());
                Assert.False(driver.Player.IsFasterSpeed());
                Assert.Equal(Color.White, driver.Player.SpriteColor);
                Assert.False(GameControl.IsVibrating);

                // The second pair is placed at the ship's current position, because the ship may
                // have moved since the first pair was caught.
                driver.SpriteList.Add(new ChasingSprite(texture, driver.Player.GetPosition, new Point(74, 75), 10,
                    Point.Zero, new Point(5, 2), Vector2.Zero, "slowdown", manager, 20));
                driver.SpriteList.Add(new EvadingSprite(texture, driver.Player.GetPosition, new Point(105, 109), 10,
                    Point.Zero, new Point(1, 1), Vector2.Zero, "extra", manager, 0.75f, 150, 0));
                driver.Frames(1);
                Assert.True(driver.Player.IsSlowerSpeed());
                Assert.True(GameControl.IsVibrating);
                // Catching the extra-life sprite raises the lives from 5 to 6.
                Assert.Equal(6, driver.Game.NumberLivesRemaining);
                Assert.Equal(6, Lives(driver));
            }
        }

        [Fact]
        public void LevelRisesEveryThirtySecondsAndBringsNewOperations()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                ChallengeLevel level = (ChallengeLevel)GameDriver.Get(driver.Sprites, "cLevel");

                // 59 frames of 500 ms make 29.5 seconds, just under the 30 seconds the level needs
                // to rise.
                driver.Frames(59, 500);
                Assert.Equal(1, driver.Game.CurrentLevel);
                // The 60th frame reaches 30 seconds, so the level rises to 2 and the level-up cue
                // plays.
                driver.Frames(1, 500);
                Assert.Equal(2, driver.Game.CurrentLevel);
                Assert.Contains("levelup", driver.PlayingCues);
                driver.Frames(59, 500);
                // No spawn on the frame the level rises, which could take the slowdown ratio back.
                GameDriver.Set(driver.Sprites, "nextSpawnTime", 1000);
                driver.Frames(1, 500);
                // A further 60 frames of 500 ms bring the total to 60 seconds, giving level 3.
                Assert.Equal(3, driver.Game.CurrentLevel);
                Assert.Equal(4, level.GuyMaxSpeed);
                Assert.True(level.ShowSlowdowns);
                // The spawn window has shrunk for a minute, but no spawn delay is below zero.
                Assert.Equal(0, (int)GameDriver.Get(driver.Sprites, "enemySpawnMinMilliseconds"));

                // One past the highest operation case that may be drawn: subtraction from level 3,
                // negative subtraction from 7, multiplication from 11, division from 15.
                System.Reflection.MethodInfo upper = typeof(SpriteManager).GetMethod("getUpperCrossover",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // Levels above 15, such as 40, keep the bound at 6.
                int[] levels = { 2, 3, 7, 11, 15, 40 };
                int[] bounds = { 2, 3, 4, 5, 6, 6 };
                for (int i = 0; i < levels.Length; i++)
                {
                    // Setting LevelNumber on the live ChallengeLevel changes what
                    // getUpperCrossover reads, without stepping any frames.
                    level.LevelNumber = levels[i];
                    Assert.Equal(bounds[i], upper.Invoke(driver.Sprites, null));
                }
            }
        }

        [Fact]
        public void PauseKeyAndGuideStopPlay()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                driver.Press(Keys.P);
                // Elapsed time is read after the pause key so that the 10 paused frames can be
                // shown not to advance it.
                int elapsed = (int)GameDriver.Get(driver.Sprites, "elapsedTime");
                driver.Frames(10);
                Assert.True((bool)GameDriver.Get(driver.Sprites, "paused"));
                Assert.Equal(elapsed, (int)GameDriver.Get(driver.Sprites, "elapsedTime"));
                driver.Press(Keys.P);
                Assert.False((bool)GameDriver.Get(driver.Sprites, "paused"));

                // While the guide is visible the manager pauses; once it is hidden again, play
                // resumes on the next frame.
                Guide.IsVisible = true;
                driver.Frames(1);
                Assert.True((bool)GameDriver.Get(driver.Sprites, "paused"));
                Guide.IsVisible = false;
                driver.Frames(1);
                Assert.False((bool)GameDriver.Get(driver.Sprites, "paused"));

                // The guide closing does not end a pause the player made.
                driver.Press(Keys.P);
                Guide.IsVisible = true;
                driver.Frames(1);
                Guide.IsVisible = false;
                driver.Frames(1);
                Assert.True((bool)GameDriver.Get(driver.Sprites, "paused"));
            }
        }

        [Fact]
        public void LosingAllLivesEndsTheGameSavesTheScoreAndEnterReplays()
        {
            // Starting without a file makes the one 10-point score the top entry of the new list.
            File.Delete(HighScoreFile);
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                int correct = CorrectAnswer(driver);
                driver.SpriteList.Add(Figure(driver, driver.Player.GetPosition, Vector2.Zero, correct));
                // Two frames let the equation be redrawn after the catch, so the answer read next
                // is the current one.
                driver.Frames(2);
                correct = CorrectAnswer(driver);
                // Five misses of the correct answer in one frame use up all five lives at once.
                for (int i = 0; i < 5; i++)
                    driver.SpriteList.Add(Figure(driver, new Vector2(105, 601), new Vector2(0, 2), correct));
                driver.Frames(1);

                Assert.Equal("GameOver", driver.State);
                Assert.False(driver.Sprites.Enabled);
                HighScoreData list = GameControl.LoadHighScores(GameControl.HighScoresFilename);
                // The score is saved under the operating-system user name.
                Assert.Equal(System.Environment.UserName, list.PlayerName[0]);
                Assert.Equal(10, list.Score[0]);

                // Enter still held on the next frame leaves the start screen up.
                GameDriver.Keys.Add(Keys.Enter);
                driver.Frames(2);
                GameDriver.Keys.Clear();
                // After Enter is released, one frame goes by without input, and the start screen
                // shows with score, level and lives reset.
                driver.Frames(1);
                Assert.Equal("Start", driver.State);
                Assert.Equal(0, driver.Game.CurrentScore);
                Assert.Equal(1, driver.Game.CurrentLevel);
                Assert.Equal(5, driver.Game.NumberLivesRemaining);
                Assert.True(((Cue)GameDriver.Get(driver.Game, "trackCue")).IsPlaying);

                driver.Press(Keys.Enter);
                Assert.Equal("InGame", driver.State);
                Assert.Equal(5, Lives(driver));
            }
        }

        [Fact]
        public void EscapeOnGameOverExits()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                // With no lives left, the next frame ends the game, and Escape on the game-over
                // screen asks the game to exit.
                driver.Game.NumberLivesRemaining = 0;
                driver.Press(Keys.Escape);
                Assert.True(driver.ExitRequested);
            }
        }

        [Fact]
        public void AFreshStartMakesTheHighScoreList()
        {
            File.Delete(HighScoreFile);
            using (GameDriver driver = new GameDriver())
            {
                // On a fresh start with no file, the game writes a default list holding five
                // entries.
                Assert.Equal(5, GameControl.LoadHighScores(GameControl.HighScoresFilename).Count);
            }
        }
    }
}
