/*
 * Runs the play loop of one game screen. Each Update reads the pause input; while unpaused,
 * Simulate advances the level timer, builds a new math problem after a correct catch, spawns
 * sprites on a random countdown, moves and collides them, shortens the spawn window and expires
 * power-ups. Draw renders the player, the problem text, each sprite with its answer number, and
 * the row of life icons. State shared across these steps includes the sprite list, the current
 * problem fields and the Game1 instance, whose lives, score, cues and random generator are used
 * throughout. Draw sets each falling sprite's SpriteIndex, and UpdateSprites later uses it to end
 * its overlap scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MathPanic.Utils;

namespace MathPanic.Sprites
{
    /// <summary>
    /// Spawns, updates and draws the player, the falling answer sprites,
    /// the power-ups and the remaining lives, and keeps track of the
    /// current math problem and level.
    /// </summary>
    public class SpriteManager:Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Kinds of spawnable item; only the empty SpawnSpecificEnemy takes this type.
        /// </summary>
        private enum EnemyType
        {
            FallingGuy,
            SlowdownOrb,
            SpeedOrb,
            ShrinkingOrb
        }

        /// <summary>
        /// Operation of the current problem; Simulate picks one, and the level decides how many of
        /// these cases the pick can reach.
        /// </summary>
        public enum MathOpSet
        {
            Addition,
            SubtractionEasy,
            SubtractionHard,
            Multiplication,
            Division,
        }

        /// <summary>
        /// Milliseconds of play per level; Simulate bumps the level each time this much time has
        /// gathered.
        /// </summary>
        const int LevelTimer = 30000;
        /// <summary>
        /// Levels at which a further operation joins the pick in getUpperCrossover: addition before
        /// level 3, easy subtraction from 3, hard subtraction from 7, multiplication from 11,
        /// division from 15.
        /// </summary>
        const int LevelCrossover1 = 3, LevelCrossover2 = 7;
        const int LevelCrossover3 = 11, LevelCrossover4 = 15, LevelCrossover5 = 19;
        /// <summary>
        /// levelCounter is what gets handed to cLevel; elapsedTime counts toward LevelTimer and
        /// goes back to 0 at each level-up.
        /// </summary>
        private int levelCounter = 1, elapsedTime = 0;
        private ChallengeLevel cLevel = new ChallengeLevel(1);
        /// <summary>
        /// Extra-life pickups only spawn below this level number.
        /// </summary>
        const int MaxLevelForLives = 50;

        // class variables
        const int MaxSprites = 6, MaxLevels = 100;
        /// <summary>
        /// The falling sprite's width also sets the lane width, so lanes are laid out in 105-pixel
        /// steps across the screen.
        /// </summary>
        const int fallingGuyWidth = 105, fallingGuyHeight = 114;

        // class variables
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Created in LoadContent; UpdateSprites, Draw and the spawners all read it, so none of
        /// them may run before content is loaded.
        /// </summary>
        private UserControlledSprite player;
        private SpriteFont scoreFont, mathFont;
        /// <summary>
        /// A correct-answer sprite below this Y value is tinted red; set in Initialize to two
        /// thirds of the screen height, for example 400 on a 600-pixel screen.
        /// </summary>
        private int bottomOfScreen = 0;
        /// <summary>
        /// Title-safe offsets from Game1, used to place the HUD text and life icons.
        /// </summary>
        private int gameOffsetX = 0, gameOffsetY = 0;
        private int gameScreenWidth = 800, gameScreenHeight = 600;
        public MathOpSet CurrentMathOp = MathOpSet.Addition;
        /// <summary>
        /// paused stops Simulate; pauseKeyDown remembers last frame's pause input for edge
        /// detection; pausedForGuide marks a pause that the system guide started and may end.
        /// </summary>
        private bool paused = false, pauseKeyDown = false, pausedForGuide = false;
        /// <summary>
        /// Operand bounds for Random.Next, whose upper bound is exclusive, so operands run from 1
        /// to 8.
        /// </summary>
        private int minNumber = 1, maxNumber = 9;
        /// <summary>
        /// Rewritten for each falling sprite that gets a decoy answer in SpawnItems.
        /// </summary>
        private int minAnswer = 2, maxAnswer = 20;
        /// <summary>
        /// Created in Initialize and used for operands, operation, lanes and decoy answers; spawn
        /// timing and spawn sides use Game1.rnd instead.
        /// </summary>
        private static Random randomMaker;
        /// <summary>
        /// Every live falling sprite and power-up; UpdateSprites removes entries as they collide or
        /// leave the screen, and Draw's order decides SpriteIndex.
        /// </summary>
        private List<Sprite> spriteList = new List<Sprite>();
        /// <summary>
        /// Bounds of the random delay between spawns; AdjustSpawnTimes shrinks both over time.
        /// </summary>
        private int enemySpawnMinMilliseconds = 500;
        private int enemySpawnMaxMilliseconds = 3000;
        private int enemyMinSpeed = 2, enemyMaxSpeed = 3;
        /// <summary>
        /// Countdown in milliseconds; Simulate spawns once it drops below zero and then draws a
        /// fresh delay.
        /// </summary>
        private int nextSpawnTime = 0;
        private int likelihoodAutomated = 0;
        /// <summary>
        /// SpawnItems draws one roll from 0 to 99: rolls below this value try a chasing power-up.
        /// </summary>
        private int likelihoodChasing = 20;
        private int likelihoodEvading = 0;
        /// <summary>
        /// Compared against the same roll after the chasing check fails, so only rolls 20 to 29 try
        /// a helper, and rolls 30 and up try a falling sprite.
        /// </summary>
        private int chanceOfHelpers = 30;
        private int chanceOfFallingGuy = 100;
        private int automatedSpritePointValue = 10, chasingSpritePointValue = 20, evadingSpritePointValue = 0;

        // lives
        private List<AutomatedSprite> livesList = new List<AutomatedSprite>();

        // spawnTimes
        private int nextSpawnTimeChange = 5000;
        /// <summary>
        /// Accumulates time toward nextSpawnTimeChange; AdjustSpawnTimes subtracts the interval
        /// rather than zeroing, so leftover milliseconds carry over.
        /// </summary>
        private int timeSinceLastSpawnTimeChange = 0;
        /// <summary>
        /// Milliseconds left on the active power-up; 0 means none. Each pickup sets it to 5000, so
        /// a new pickup restarts the countdown.
        /// </summary>
        private int powerUpExpiration = 0;

        // math problem
        private int num1 = 1, num2 = 1;
        /// <summary>
        /// The current problem; it starts as 1 + 1 = 2 and is only replaced after a correct catch
        /// sets updateEquation.
        /// </summary>
        private string mathOp = "+";
        private int correctAnswer = 2;
        /// <summary>
        /// Set on a correct catch and cleared once Simulate has built the next problem, so a new
        /// problem is made at most once per frame.
        /// </summary>
        private bool updateEquation = false;

        /// <summary>
        /// Number of 105-pixel lanes that fit the screen width, computed in Initialize; for
        /// example, 800 / 105 gives 7.
        /// </summary>
        private int gridPositions = 1; 

//-------------------------------------------- constructor
        public SpriteManager(Game game)
            : base(game)
        {
        }

//-------------------------------------------- load, initialize, resetSpawnTime
        public override void Initialize()
        {
            // Game1.rnd is used here, so the first spawn delay does not depend on randomMaker,
            // which is created on the next line.
            ResetSpawnTime();
            randomMaker = new Random();
            // Screen size and safe offsets must be set before base.Initialize, because
            // DrawableGameComponent.Initialize calls LoadContent, which places the player and the
            // life icons from these values.
            gameScreenWidth = ((Game1)Game).ScreenWidth;
            gameScreenHeight = ((Game1)Game).ScreenHeight;
            gridPositions = gameScreenWidth / fallingGuyWidth;
            // Two thirds of the way down: 600 - 200 = 400.
            bottomOfScreen = gameScreenHeight - (gameScreenHeight / 3);
            gameOffsetX = ((Game1)Game).GetSafeOffset.X;
            gameOffsetY = ((Game1)Game).GetSafeOffset.Y;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Shared by every draw call in Draw.
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            // Load selected player image
            player = new UserControlledSprite(
                Game.Content.Load<Texture2D>("Images/spaceshipSpriteSheet"),
                    new Vector2(gameScreenWidth / 2, gameScreenHeight / 2), new Point(120, 140),
                    10, new Point(0, 0), new Point(4, 1), new Vector2(6f, 6f));

            // score and math font
            scoreFont = Game.Content.Load<SpriteFont>("fonts\\score");
            // Used for the problem and pause text; scoreFont draws the answer numbers on falling
            // sprites.
            mathFont = Game.Content.Load<SpriteFont>("fonts\\math");

            // reload the lives
            reloadLivesList();

            // base
            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the icons from Game1.NumberLivesRemaining, so it is called at load time and
        /// whenever a life is gained; losses instead remove the last icon.
        /// </summary>
        private void reloadLivesList()
        {
            // Cleared first so a reload never duplicates icons.
            livesList.Clear();
            for (int ndx = 0; ndx < ((Game1)Game).NumberLivesRemaining; ndx++)
            {
                // Icons sit 70 pixels apart from the safe-area edge, for example at x = 0, 70, 140
                // for three lives with no offset.
                int startX = ndx * 70 + gameOffsetX;
                int startY = 30 + gameOffsetY;
                livesList.Add(
                    new AutomatedSprite(
                        Game.Content.Load<Texture2D>("Images\\spaceship"),
                        new Vector2(startX, startY),
                        new Point(126, 140),
                        10,
                        new Point(0, 0),
                        new Point(1, 1),
                        Vector2.Zero, null, 0, 0.5f));
            }
        }
        

        //-------------------------------------------- update, simulate, updateSprite, draw
        public override void Update(GameTime gameTime)
        {
            // Input is read and pause checked every frame, even while paused, so that unpausing
            // can still be detected.
            GamePadState currentGpState = GamePad.GetState(GameControl.ControllingPlayer);
            KeyboardState currentKeyboardState = Keyboard.GetState();
            checkPauseKey(currentKeyboardState, currentGpState);
            checkPauseGuide();

            // Pausing skips the whole simulation, including every timer, but Draw keeps running
            // and shows the pause text.
            if (!paused)
            {
                Simulate(gameTime);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Runs one frame of play, in this order: level timer, problem refresh, spawning, sprite
        /// updates, spawn-window tightening and power-up expiry. The new problem is built before
        /// sprites update, so collisions in this frame are judged against the problem caught in the
        /// last frame.
        /// </summary>
        private void Simulate(GameTime gameTime)
        {
            // advance the level counter after a pre-determined amount of time
            elapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            // After 30000 ms the level goes up and the counter restarts at 0; leftover time past
            // 30000 is dropped.
            if (elapsedTime >= LevelTimer)
            {
                ((Game1)Game).PlayCue("levelup");
                // Caps the counter at 99, one below MaxLevels.
                if (levelCounter + 1 < MaxLevels) levelCounter++;
                // cLevel's LevelNumber is what getUpperCrossover and the spawners read, and
                // Game1.CurrentLevel is copied from it.
                cLevel.SetChallengePresets(levelCounter);
                ((Game1)Game).CurrentLevel = cLevel.LevelNumber;
                elapsedTime = 0;
            }

            // update the game level parameters based on level increases
            if (updateEquation)
            {
                // get two random numbers
                int randInt1 = randomMaker.Next(minNumber, maxNumber);
                // Both operands fall in 1 to 8, because the upper bound of Next is exclusive.
                int randInt2 = randomMaker.Next(minNumber, maxNumber);

                // Next(1, n) returns 1 to n - 1, and getUpperCrossover returns one more than the
                // highest allowed case, so at level 5 (returning 3) only cases 1 and 2 can occur.
                switch (randomMaker.Next(1, this.getUpperCrossover()))
                {
                    case(1):
                        CurrentMathOp = MathOpSet.Addition;
                        mathOp = "+";
                        num1 = randInt1;
                        num2 = randInt2;
                        correctAnswer = num1 + num2;
                        break;
                    case(2):
                        CurrentMathOp = MathOpSet.SubtractionEasy;
                        mathOp = "-";
                        // Larger minus smaller keeps the answer at zero or above, for example 7 -
                        // 2 = 5.
                        num1 = Math.Max(randInt1, randInt2);
                        num2 = Math.Min(randInt1, randInt2);
                        correctAnswer = num1 - num2;
                        break;
                    case(3):
                        CurrentMathOp = MathOpSet.SubtractionHard;
                        mathOp = "-";
                        // Smaller minus larger makes the answer zero or negative, for example 2 -
                        // 7 = -5.
                        num1 = Math.Min(randInt1, randInt2);
                        num2 = Math.Max(randInt1, randInt2);
                        correctAnswer = num1 - num2;
                        break;
                    case (4):
                        CurrentMathOp = MathOpSet.Multiplication;
                        mathOp = "x";
                        num1 = randInt1;
                        num2 = randInt2;
                        correctAnswer = num1 * num2;
                        break;
                    case (5):
                        CurrentMathOp = MathOpSet.Division;
                        mathOp = "/";
                        // Building the dividend as a product keeps the answer whole: with 3 and 4
                        // the problem is 12 / 4, answer 3.
                        num1 = randInt1 * randInt2;
                        num2 = randInt2;
                        correctAnswer = randInt1;
                        break;
                    default:
                        CurrentMathOp = MathOpSet.SubtractionEasy;
                        mathOp = "-";
                        num1 = Math.Max(randInt1, randInt2);
                        num2 = Math.Min(randInt1, randInt2);
                        correctAnswer = num1 - num2;
                        break;
                }

                updateEquation = false;
            }

            // update the object positions 
            nextSpawnTime -= gameTime.ElapsedGameTime.Milliseconds;
            if (nextSpawnTime < 0)
            {
                SpawnItems();
                ResetSpawnTime();
            }
            UpdateSprites(gameTime);
            AdjustSpawnTimes(gameTime);
            CheckPowerUpExpiration(gameTime);
        }

        /// <summary>
        /// Maps the level to one more than the highest operation case allowed, so it can serve as
        /// the exclusive upper bound in Simulate. Levels 1–2 give 2, levels 3–6 give 3, 7–10 give
        /// 4, 11–14 give 5, and 15 and above give 6.
        /// </summary>
        private int getUpperCrossover()
        {
            int retValue = 1; // addition
            if (cLevel.LevelNumber < LevelCrossover1)
            {
                retValue = 1;
            }
            else if (cLevel.LevelNumber >= LevelCrossover1 && cLevel.LevelNumber < LevelCrossover2)
            {
                retValue = 2;
            }
            else if (cLevel.LevelNumber >= LevelCrossover2 && cLevel.LevelNumber < LevelCrossover3)
            {
                retValue = 3;
            }          
            else if (cLevel.LevelNumber >= LevelCrossover3 && cLevel.LevelNumber < LevelCrossover4)
            {
                retValue = 4;
            }
            else if (cLevel.LevelNumber >= LevelCrossover4 && cLevel.LevelNumber < LevelCrossover5)
            {
                retValue = 5;
            }
            else if (cLevel.LevelNumber >= LevelCrossover5)
            {
                retValue = 5;
            }
            // The +1 offsets the exclusive upper bound of Random.Next.
            return retValue + 1;
        }

        /// <summary>
        /// Updates the player, then each sprite in list order. A sprite that touches the player is
        /// handled as a catch or pickup; one that leaves the screen is dropped; any other sprite is
        /// slowed or sped up so it does not overlap a sprite in the same lane.
        /// </summary>
        protected void UpdateSprites(GameTime gameTime)
        {
            // The player moves within the graphics device bounds, while other sprites below use
            // the window's client bounds.
            player.Update(gameTime, Game.GraphicsDevice.PresentationParameters.Bounds);
            
            // Entries are removed inside this loop, so the index is stepped back after each
            // removal.
            for(int ndx = 0; ndx < spriteList.Count; ndx++)
            {
                // Get a shortcut reference to one sprite
                Sprite updateSprite = spriteList[ndx];

                // Update the sprite
                updateSprite.Update(gameTime, Game.Window.ClientBounds);

                // Check to see if the sprite hit the player's sprite
                // If so - delete the sprite.
                if (updateSprite.collisionRect.Intersects(player.collisionRect))
                {
                    // FallingSprite is tested before AutomatedSprite, so falling sprites are
                    // always scored as answers here and never take the life-loss branch below.
                    if(updateSprite is FallingSprite)
                    {
                        // A correct catch adds the sprite's score value, clears every red warning
                        // tint and asks for a new problem; a wrong one subtracts the same value.
                        if(((FallingSprite)updateSprite).Answer == correctAnswer)
                        {
                            ((Game1)Game).AddScore(spriteList[ndx].scoreValue);
                            // update all falling sprites to white
                            foreach (Sprite sprite in spriteList)
                            {
                                // Undoes the red tint given to correct-answer sprites near the
                                // bottom.
                                sprite.SpriteColor = Color.White;
                            }
                            updateEquation = true;      // update the equation

                            // play sound if there is one
                            if (updateSprite.collisionCueName != null)
                               ((Game1)Game).PlayCue(updateSprite.collisionCueName);
                        }
                        else
                        {
                            ((Game1)Game).AddScore(-spriteList[ndx].scoreValue);

                            // play buzzer for wrong answer
                            if (updateSprite.collisionCueName != null)
                                ((Game1)Game).PlayCue("buzzer");
                        }
                    }
                    else
                    {
                        // Any other AutomatedSprite costs one life, as long as at least one icon
                        // is left.
                        if (updateSprite is AutomatedSprite)
                        {
                            // hurt the player
                            if (livesList.Count > 0)
                            {
                                // The icon list and Game1's lives count drop together, so they
                                // stay equal.
                                livesList.RemoveAt(livesList.Count - 1);  // take off last sprite
                                ((Game1)Game).NumberLivesRemaining -= 1;  // lose a life
                            }
                        }
                        else  // is one of the power-ups
                        {
                            // Power-ups are told apart by their cue name; each of the three timed
                            // ones sets the 5000 ms countdown that CheckPowerUpExpiration runs
                            // down.
                            if (updateSprite.collisionCueName == "shrinking")
                            {
                                powerUpExpiration = 5000;
                                player.ModifyScale(0.5f);
                                player.SpriteColor = Color.White;
                            }
                            else if (updateSprite.collisionCueName == "slowdown")
                            {
                                powerUpExpiration = 5000;
                                player.ModifySpeed(0.5f);
                                player.SpriteColor = Color.White;
                                // Only the timed slowdown and superspeed pickups start vibration;
                                // expiry stops it.
                                GameControl.StartVibrationsSet(0.0f, 1.0f);
                            }
                            else if (updateSprite.collisionCueName == "superspeed")
                            {
                                powerUpExpiration = 5000;
                                player.ModifySpeed(2.0f);
                                player.SpriteColor = Color.Orange;
                                GameControl.StartVibrationsSet(0.5f, 0.5f);
                            }
                            else if (updateSprite.collisionCueName == "extra")
                            {
                                ((Game1)Game).NumberLivesRemaining += 1;
                                // Rebuilt from the new count, so the extra icon appears at the
                                // next 70-pixel slot.
                                reloadLivesList();
                            }
                        }

                        // play audio if possible
                        if (updateSprite.collisionCueName != null)
                            ((Game1)Game).PlayCue(updateSprite.collisionCueName);
                    }

                    // it collided so remove itself from the list
                    spriteList.RemoveAt(ndx);
                    // Steps back so the sprite that moved into this slot is not skipped.
                    ndx -= 1;
                }

                // Check to see if sprite is off-screen
                // If so - delete the sprite - don't draw it and don't update it.
                else if (updateSprite.IsOutOfBounds(new Rectangle(0, 0,
                                gameScreenWidth, gameScreenHeight)))
                {
                    // falling guys that go off-screen take away lives
                    if( (updateSprite is FallingSprite) && 
                        (((FallingSprite)updateSprite).Answer == correctAnswer) )
                    {
                        // Only a correct-answer sprite that leaves the screen costs a life; wrong
                        // answers leave at no cost.
                        if (livesList.Count > 0)
                        {
                            livesList.RemoveAt(livesList.Count - 1);  // take off last sprite
                            ((Game1)Game).NumberLivesRemaining -= 1;  // lose a life
                            ((Game1)Game).PlayCue("aww");
                        }
                    }

                    // it is offscreen so remove itself from the list
                    spriteList.RemoveAt(ndx);
                    // Same step-back as above, after removing an off-screen sprite.
                    ndx -= 1;
                }
                // might be a falling guy that is getting close
                else
                {
                    // Taken once, because the speed changes below do not move the rectangle during
                    // this pass.
                    Rectangle updateCollRect = updateSprite.collisionRect;

                    // Compares this sprite with the earlier entries in the list, until it reaches
                    // the sprite whose SpriteIndex matches its own (for falling sprites, their own
                    // entry as set in Draw).
                    foreach (Sprite sprite in spriteList)
                    {
                        // check to see if it is getting to the bottom
                        if (updateSprite.GetPosition.Y > bottomOfScreen && updateSprite is FallingSprite)
                        {
                            FallingSprite fs = (FallingSprite)updateSprite;
                            // Tints a correct-answer sprite red once it passes bottomOfScreen, as
                            // a warning before it leaves and costs a life.
                            if(fs.Answer == correctAnswer && fs.SpriteColor != Color.Red)   
                            { 
                                fs.SpriteColor = Color.Red; 
                            }
                        }

                        // check to see if they are the same sprite
                        if ((updateCollRect.Y <= 0) || 
                           (updateSprite.SpriteIndex == sprite.SpriteIndex)) break;

                        // check for grid position
                        if (sprite.GridPosition == 0 || sprite.GridPosition != updateSprite.GridPosition) continue;

                        // If it overlaps an earlier sprite in the same lane, it takes that
                        // sprite's Y speed minus 1, or plus 1 when that speed is 1 or less.
                        // Following a sprite moving at 3, for example, it drops to 2, and the gap
                        // opens.
                        if (updateCollRect.Intersects(sprite.collisionRect))
                        {
                            // fix the updateSprite's speed
                            if (sprite.GetSpeed.Y > 1f)
                            {
                                updateSprite.ResetSpeedY(sprite.GetSpeed.Y - 1f);
                            }
                            else
                            {
                                updateSprite.ResetSpeedY(sprite.GetSpeed.Y + 1f);
                            }
                        }
                    }
                }
            }

            // lives do not interact
            foreach (AutomatedSprite s in livesList)
            {
                // Life icons are updated for their animation only; no collision is checked for
                // them.
                s.Update(gameTime, Game.Window.ClientBounds);
            }
        }

        /// <summary>
        /// Everything is drawn in one FrontToBack batch, so draws at layer depth 1.0 land on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Set up the shared sprite object
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);

            // The player is drawn first.
            player.Draw(gameTime, spriteBatch);

            // some math text
            // The problem is drawn with a layer depth of 1.0, and with FrontToBack sorting that
            // puts it in front.
            spriteBatch.DrawString(mathFont, "Solve: " + num1 + mathOp + num2 + " = ? ",
                new Vector2(gameOffsetX, gameOffsetY + 105), Color.DarkBlue, 0.0f,
                Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

            // A blank string is drawn when unpaused, so the same call runs every frame.
            string pausedText = " * PAUSED * "; 
            spriteBatch.DrawString(mathFont, (paused) ? pausedText : " ",
                new Vector2((gameScreenWidth - 200) / 2, 150 + gameOffsetY), Color.DarkRed, 0.0f,
                Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            // Draws the problem again just below the player, without the answer part.
            spriteBatch.DrawString(mathFont, "     " + num1 + mathOp + num2,
                new Vector2(player.GetPosition.X + 2, player.GetPosition.Y + 80), Color.DarkBlue, 0.0f,
                Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);

            //loop through the spriteList drawing sprites
            foreach (Sprite s in spriteList)
            {
                // Falling sprites get their answer drawn over them at a fixed offset from their
                // position; other sprites get no number.
                int ansVal = correctAnswer;

                s.Draw(gameTime, spriteBatch);

                if (s is FallingSprite)
                {
                    ansVal = ((FallingSprite)s).Answer;
                    Vector2 answerOffset = new Vector2(s.GetPosition.X + 35, s.GetPosition.Y + 55);
                    spriteBatch.DrawString(scoreFont, "" + ansVal, answerOffset, Color.DarkBlue,
                        0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                    // Records the sprite's current list position; UpdateSprites uses it on the
                    // next frame to stop its overlap scan.
                    s.SpriteIndex = spriteList.IndexOf(s);
                }
            }

            // now draw the lives remaining
            foreach (AutomatedSprite s in livesList)
            {
                // Drawn last, in the top-left row.
                s.Draw(gameTime, spriteBatch);
            }

            // End flushes the batch; every draw call above must come between Begin and End.
            spriteBatch.End();
            base.Draw(gameTime);
        }

        //-------------------------------------------- check keys and gestures
        private void BeginPause(bool UserInitiated) 
        {
            // A pause from the pause key has UserInitiated true; a pause caused by the system
            // guide has it false, which lets checkPauseGuide end only the pauses it started.
            paused = true;
            pausedForGuide = !UserInitiated;
            // Vibration is held while paused and resumed by EndPause.
            if (GameControl.IsVibrating)
                GameControl.HaltVibrations();
        }

        private void EndPause() 
        {
            // Either kind of pause is ended here, whichever input triggers it.
            pausedForGuide = false;
            paused = false;
            // Resumes vibration if GameControl still reports it as vibrating.
            if (GameControl.IsVibrating)
                GameControl.StartVibrations();
        }

        /// <summary>
        /// Toggles the pause only on the frame the P key or Start button goes down, so holding it
        /// does not flip the pause on and off every frame.
        /// </summary>
        private void checkPauseKey(KeyboardState keyboardState, GamePadState gamePadState)
        {
            bool pausePressed = keyboardState.IsKeyDown(Keys.P)
                || gamePadState.Buttons.Start == ButtonState.Pressed;

            if (!pauseKeyDown && pausePressed)
            {
                if (!paused)
                    BeginPause(true);
                else
                    EndPause();
            }
            // Remembers this frame's input for the edge test on the next frame.
            pauseKeyDown = pausePressed;
        }

        /// <summary>
        /// Pauses while the system guide is shown, and resumes when it closes, but only if the
        /// guide caused the pause; a pause from the pause key stays in place.
        /// </summary>
        private void checkPauseGuide()
        {
            if (!paused && Guide.IsVisible)
                BeginPause(false);
            else if (paused && pausedForGuide && !Guide.IsVisible)
                EndPause();
        }

        //-------------------------------------------- resetSpawnTime
        private void ResetSpawnTime() 
        {
            // The delay falls between the minimum and one below the maximum, for example 500 to
            // 2999 ms at the start.
            nextSpawnTime = ((Game1)Game).rnd.Next(enemySpawnMinMilliseconds,
                                                    enemySpawnMaxMilliseconds);
        }
 
        //-------------------------------------------- spawnItems
        private void SpawnItems() 
        {
            // Picks an edge position and speed, then overwrites them for falling sprites. One roll
            // from 0 to 99 chooses the kind: below 20 a chasing power-up, 20–29 a helper, and 30
            // and up a falling sprite. If the chosen kind's condition fails, nothing spawns this
            // time.
            Vector2 speed = Vector2.Zero;
            Vector2 position = Vector2.Zero;

            // size of the item does not change
            Point sSize = new Point(92, 107);

            // Next(2) gives 0 or 1, choosing between entering from the left or the right edge.
            switch (((Game1)Game).rnd.Next(2))
            {
                // left side
                case 0:
                    // Starts just off the left edge at a random height where the full item fits on
                    // screen.
                    position = new Vector2(-sSize.X, ((Game1)Game).rnd.Next(0, gameScreenHeight - sSize.Y));
                    speed = new Vector2(((Game1)Game).rnd.Next(enemyMinSpeed, enemyMaxSpeed), 0);
                    break;

                // right side
                case 1:
                    // Starts at the right edge, moving left.
                    position = new Vector2(gameScreenWidth, ((Game1)Game).rnd.Next(0, gameScreenHeight - sSize.Y));
                    speed = new Vector2(-((Game1)Game).rnd.Next(enemyMinSpeed, enemyMaxSpeed), 0);
                    break;

                // bottom
                case 2:
                    position = new Vector2(((Game1)Game).rnd.Next(0, gameScreenWidth - sSize.X), gameScreenHeight);
                    speed = new Vector2(0, -((Game1)Game).rnd.Next(enemyMinSpeed, enemyMaxSpeed));
                    break;

                // top
                case 3:
                    position = new Vector2(((Game1)Game).rnd.Next(0, gameScreenWidth - sSize.X), -sSize.Y);
                    speed = new Vector2(0, ((Game1)Game).rnd.Next(enemyMinSpeed, enemyMaxSpeed));
                    break;
            }

            // The single roll that both likelihood thresholds below are compared against.
            int randInt = ((Game1)Game).rnd.Next(100);

            if (randInt < likelihoodChasing)
            {
                // coin flip between slow and shrink time
                if (((Game1)Game).rnd.Next(2) == 0)
                {
                    // No slowdown spawns while the player is already slowed or when the level
                    // disables slowdowns.
                    if(player.IsSlowerSpeed() == false && cLevel.ShowSlowdowns)
                    { 
                        spriteList.Add(new ChasingSprite(Game.Content.Load<Texture2D>("Images\\slowdown"),
                            position, new Point(74, 75), 10, new Point(0, 0),
                            new Point(5, 2), speed, "slowdown", this,
                            chasingSpritePointValue));
                        // Set to 0 each time a slowdown spawns.
                        cLevel.SlowRatio = 0;
                    }
                }
                else
                {
                    // Shrinkers only spawn while the player is at normal scale and the level
                    // allows them.
                    if (player.IsNormalScale() == true && cLevel.ShowShrinkers)
                    {
                        spriteList.Add(new ChasingSprite(Game.Content.Load<Texture2D>("Images\\shrinkSprites"),
                            position, new Point(106, 109), 10, new Point(0, 0),
                            new Point(3, 1), speed, "shrinking", this,
                            chasingSpritePointValue));
                        cLevel.ShrinkRatio = 0;
                    }
                }
            }
            else
            {
                // this says how often other powerups are enabled
                if (randInt < chanceOfHelpers)
                {
                    // An extra life is offered only when the player is down to one life or none,
                    // and only before MaxLevelForLives; otherwise the helper roll becomes a
                    // superspeed attempt.
                    if (((Game1)Game).NumberLivesRemaining <= 1 && cLevel.LevelNumber < MaxLevelForLives)
                    {
                        spriteList.Add(new EvadingSprite(Game.Content.Load<Texture2D>("Images\\extraLife"),
                                                position, new Point(fallingGuyWidth, 109), 10, new Point(0, 0),
                                                new Point(1, 1), speed, 
                                                "extra", this, 0.75f, 150, evadingSpritePointValue));
                    }
                    else
                    {
                        // if we are at maximum speed, don't show these guys
                        if (player.IsFasterSpeed() == false && cLevel.ShowSuperspeeds)
                        {
                            spriteList.Add(new EvadingSprite(Game.Content.Load<Texture2D>("Images\\lightningSprites"),
                                                                position, new Point(fallingGuyWidth, 109), 10, new Point(0, 0),
                                                                new Point(4, 1), speed, "superspeed",
                                                                this, 0.75f, 150, evadingSpritePointValue));
                            // Set to 0 each time a superspeed spawns.
                            cLevel.SpeedRatio = 0;
                        }
                    }
                }
                else
                {
                    // falling guys
                    if (spriteList.Count < MaxSprites)
                    {
                        // Lanes 1 to gridPositions - 2, because the upper bound is exclusive; with
                        // 7 lanes that is 1 to 5, x = 105 to 525. The screen must be at least 210
                        // pixels wide, or Next throws.
                        int randomLane = randomMaker.Next(1, gridPositions - 1);
                        int gridOffset = randomLane * fallingGuyWidth;

                        // Falling sprites always enter above the top edge in their lane, whatever
                        // edge was chosen earlier.
                        position = new Vector2(gridOffset, -sSize.Y);
                        // The upper speed bound comes from the level.
                        speed = new Vector2(0, ((Game1)Game).rnd.Next(enemyMinSpeed, cLevel.GuyMaxSpeed));

                        Rectangle spawnRect = new Rectangle((int)position.X, (int)position.Y, sSize.X, sSize.Y);

                        // If the new sprite would overlap one already in its lane, its speed is
                        // set from that sprite's speed, minus 1 or plus 1; when several overlap,
                        // the last one found wins.
                        foreach (Sprite s in spriteList)
                        {
                            // check to see if they are in the same grid
                            if (s.GridPosition == 0 || s.GridPosition != randomLane) continue;

                            if (spawnRect.Intersects(s.collisionRect))
                            {
                                // fix the new sprite's speed
                                if (s.GetSpeed.Y > 1f)
                                {
                                    speed.Y = s.GetSpeed.Y - 1f;
                                }
                                else
                                {
                                    speed.Y = s.GetSpeed.Y + 1f;
                                }
                            }
                        }

                        int newAnswer = correctAnswer;
                        // modeVal is 1 to 5: values 1–3 keep the correct answer, and 4–5 get a
                        // decoy.
                        int modeVal = randomMaker.Next(1, 6);

                        // most guys have the proper answer
                        if (modeVal > 3)
                        {
                            // choose a random number within a certain range of the correct answer
                            int LevelBasedRange = (cLevel.LevelNumber * 2) - 1;
                            minAnswer = correctAnswer - LevelBasedRange;
                            maxAnswer = correctAnswer + LevelBasedRange;
                            newAnswer = randomMaker.Next(minAnswer, maxAnswer);
                        }

                        // GridPosition is set to the lane so the same-lane overlap checks can find
                        // this sprite.
                        spriteList.Add(new FallingSprite(Game.Content.Load<Texture2D>("Images\\guySpriteSheet"),
                                            position, new Point(fallingGuyWidth, fallingGuyHeight), 10, new Point(0, 0),
                                            new Point(4, 1), speed, 100, "yow", 
                                            automatedSpritePointValue, newAnswer) { GridPosition = randomLane} );
                    }
                }
            }
        }

        // this can be used to spawn into the game a specific enemy
        // for example - an object that appears to change player attributes
        private void SpawnSpecificEnemy(EnemyType enemyType, Point position) { }

        // used mostly by sprite classes to determine chase/flee
        public Vector2 GetPlayerPosition() { return player.GetPosition; }

        /// <summary>
        /// Every nextSpawnTimeChange ms the spawn window shrinks, first by 100 ms a
        /// step and by 10 ms a step once the maximum is 1000 or below; it stops once the maximum
        /// reaches 500. The minimum stops at 0, so no spawn delay is negative.
        /// </summary>
        protected void AdjustSpawnTimes(GameTime gameTime) 
        {
            // Once the maximum reaches 500 the window stops shrinking. From 3000 that takes 20
            // steps of 100 and then 50 steps of 10, at one step per interval of just over 5000 ms,
            // roughly six minutes in all.
            if (enemySpawnMaxMilliseconds > 500)
            {
                timeSinceLastSpawnTimeChange += gameTime.ElapsedGameTime.Milliseconds;

                if (timeSinceLastSpawnTimeChange > nextSpawnTimeChange)
                {
                    // Subtracting rather than zeroing keeps the time beyond 5000 toward the next
                    // step.
                    timeSinceLastSpawnTimeChange -= nextSpawnTimeChange;
                    
                    if(enemySpawnMaxMilliseconds > 1000) 
                    {
                        enemySpawnMaxMilliseconds -= 100;
                        // Starting from 500, the minimum reaches 0 after five steps and stays
                        // there.
                        enemySpawnMinMilliseconds = Math.Max(0, enemySpawnMinMilliseconds - 100);
                    }
                    else
                    {
                        enemySpawnMaxMilliseconds -= 10;
                        enemySpawnMinMilliseconds = Math.Max(0, enemySpawnMinMilliseconds - 10);
                    }
                }
            }
        }

        /// <summary>
        /// Counts down the active power-up. During superspeed it also fades the player's tint in
        /// steps toward light yellow. At zero it restores the player's scale, speed, color and
        /// vibration, and reapplies the level's presets.
        /// </summary>
        protected void CheckPowerUpExpiration(GameTime gameTime) 
        {
            // Fade thresholds in milliseconds left; the chain below tests the smallest first, so
            // the nearest threshold at or above the time left wins.
            const int color1 = 4500, color2 = 3000, color3 = 2000, color4 = 1000, color5 = 500;
            
            if (powerUpExpiration > 0)
            {
                // A single frame can take the countdown below zero; the check further down clamps
                // it back to 0.
                powerUpExpiration -= gameTime.ElapsedGameTime.Milliseconds;

                // Only superspeed is tinted. At 2400 ms left, for example, the first true test is
                // the 3000 one, giving PaleGoldenrod; above 4500 the orange set at pickup stays.
                if (player.IsFasterSpeed())
                {
                    // cycle the picture through various colors
                    if (powerUpExpiration <= color5) { player.SpriteColor = Color.LightYellow; }
                    else if (powerUpExpiration <= color4) { player.SpriteColor = Color.Yellow; }
                    else if (powerUpExpiration <= color3) { player.SpriteColor = Color.LightGoldenrodYellow; }
                    else if (powerUpExpiration <= color2) { player.SpriteColor = Color.PaleGoldenrod; }
                    else if (powerUpExpiration <= color1) { GameControl.StopVibrations(); player.SpriteColor = Color.Goldenrod; }
                }

                // All power-up effects are undone together, whichever one was active.
                if (powerUpExpiration <= 0)
                {
                    // revert back to normal color, zero timer, back to normal scale, back to normal speed, stop vibration
                    player.SpriteColor = Color.White;
                    // Clamped so the countdown reads exactly 0, meaning no power-up is active.
                    powerUpExpiration = 0;
                    player.ResetScale();
                    player.ResetSpeed();
                    GameControl.StopVibrations();
                    // Reapplies the current level's presets without changing the level.
                    this.cLevel.SetChallengePresets(cLevel.LevelNumber);   // probably should not do this, but this is the easiest way to get back on track
                }
            }
        }
    }
}
