using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MathPanic.Sprites;
using MathPanic.Utils;

namespace MathPanic
{
    /// <summary>
    /// Runs the Start → InGame → GameOver → Start cycle. In play, the sprite manager component does
    /// the work, and the lives setter ends the game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {

        private enum GameState
        {
            Start, InGame, GameOver
        }

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteManager spriteManager;

        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;
        Cue trackCue;

        SpriteFont scoreFont;
        Texture2D backgroundTexture;
        Texture2D splashTexture;
        Texture2D backgroundEndTexture;

        /// <summary>
        /// Text is inset by a tenth of the screen on each axis, e.g. 800×600 gives 80, 60.
        /// </summary>
        int safeOffsetX = 0;
        int safeOffsetY = 0;
        int currentScore = 0;
        int currentLevel = 1;
        GameState currentGameState = GameState.Start;
        bool startKeyDown = false; // Enter or A held on the start screen's last frame
        int numberLivesRemaining = 5; // lives remaining until game over

        #region UI methods

        /// <summary>
        /// Sets up screen to specified values
        /// </summary>
        /// <param name="iWidth">Width of screen you want</param>
        /// <param name="iHeight">Height of screen you want</param>
        /// <param name="bFullScreen">True if full screen, false for window</param>
        /// <returns></returns>
        private bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen)
        {
            // If we aren't using a full screen mode, the height and width of the window can
            // be set to anything equal to or smaller than the actual screen size.
            if (bFullScreen == false)
            {
                // A window is accepted only if it fits within the current desktop mode.
                if ((iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                    && (iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    safeOffsetX = iWidth / 10;
                    safeOffsetY = iHeight / 10;

                    return true;
                }
            }
            else
            {
                // If we are using full screen mode, we should check to make sure that the display
                // adapter can handle the video mode we are trying to set.  To do this, we will
                // iterate thorugh the display modes supported by the adapter and check them against
                // the mode we want to set.

                foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    // Check the width and height of each mode against the passed values
                    if ((dm.Width == iWidth) && (dm.Height == iHeight))
                    {
                        // The mode is supported, so set the buffer formats, apply changes and return
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bFullScreen;
                        graphics.ApplyChanges();

                        // set game area out of harm's way
                        safeOffsetX = iWidth / 10;
                        safeOffsetY = iHeight / 10;

                        return true;
                    }
                }
            }

            // Reached when no mode fits, so the caller can try a smaller size.
            return false;
        }

        #endregion


        /// <summary>
        /// default constructor
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // Created before the graphics setup so sprites all share this one generator.
            rnd = new Random(); // only make one, even later when you create sprites

            // Set up window (revised code)
            if (InitGraphicsMode(800, 600, true) == false)
            {
                // Falls back from 800×600 to 640×480 and exits if neither is available.
                if (InitGraphicsMode(640, 480, true) == false)
                {
                    // If we can't set these modes, exit the program
                    this.Exit();
                }
            }

            // set back to full screen
            graphics.IsFullScreen = true;

            Content.RootDirectory = "Content";
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {

            // Initialize the SpriteManager and add it to the Component collection, in place of the
            // one a replay leaves behind
            Components.Remove(spriteManager);
            spriteManager = new SpriteManager(this);
            // Registered as a component but kept disabled and hidden, so it neither updates nor
            // draws until Start is left.
            this.Components.Add(spriteManager);

            spriteManager.Enabled = false;
            spriteManager.Visible = false;

            // Runs before the audio is built. On the first call trackCue is still null. Setting
            // lives to 5 does not trigger game over.
            resetValues();
            GameControl.InitHighScores();

            base.Initialize();

            // A replay builds the audio again, so the previous engine and banks are released first.
            if (audioEngine != null)
            {
                soundBank.Dispose();
                waveBank.Dispose();
                audioEngine.Dispose();
            }

            // Audio paths are relative to the working directory.
            audioEngine = new AudioEngine("Content\\Audio\\GameAudio.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");

            // Music starts whenever Initialize runs; resetValues stops and disposes the previous
            // cue first.
            trackCue = soundBank.GetCue("droidmarch");
            trackCue.Play();

        }

        private void resetValues()
        {
            currentScore = 0;
            currentLevel = 1;
            // reset lives until game over
            NumberLivesRemaining = 5;
            // Null on the very first reset, because the cue is created later in Initialize.
            if (trackCue != null)
            {
                trackCue.Stop(AudioStopOptions.AsAuthored);
                trackCue.Dispose();
                trackCue = null;
            }
            GameControl.StopVibrations();
        }


        /// <summary>
        /// LoadContent enables you to load your game content here
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            backgroundTexture = Content.Load<Texture2D>(@"Images\bgSky");
            backgroundEndTexture = Content.Load<Texture2D>(@"Images\bgEnd");
            scoreFont = Content.Load<SpriteFont>(@"fonts\score");
            splashTexture = Content.Load<Texture2D>(@"Images\SplashScreen");

        }


        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }


        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            switch (currentGameState)
            {
                case GameState.Start:
                    // scan all players for the one pressing Start
                    for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                    {
                        // All four pads are scanned every frame. If several press Start at once,
                        // the highest index wins because it is assigned last.
                        GamePadState padState = GamePad.GetState(player);
                        if (padState.IsButtonDown(Buttons.Start) == true)
                        {
                            GameControl.ControllingPlayer = player;
                        }
                    }
                    // start game if player presses A; a key held since the start screen was last
                    // seen, or since the previous frame, must be released first
                    bool startPressed = (Keyboard.GetState().IsKeyDown(Keys.Enter) == true) ||
                        (GamePad.GetState(GameControl.ControllingPlayer).Buttons.A == ButtonState.Pressed);
                    if (startPressed && !startKeyDown)
                    {
                        // Enabling the sprite manager is what actually starts gameplay.
                        currentGameState = GameState.InGame;
                        spriteManager.Enabled = true;
                        spriteManager.Visible = true;
                    }
                    else if (Keyboard.GetState().IsKeyDown(Keys.Escape) == true)
                    {
                        this.Exit();
                    }
                    startKeyDown = startPressed;
                    break;
                // Nothing to do here; the sprite manager runs the round and lives reaching zero
                // flips the state.
                case GameState.InGame:
                    // play on!
                    break;
                case GameState.GameOver: // if we have lost, check for re-play
                    // Repeated every frame while on this screen so no pad is left vibrating.
                    GameControl.StopVibrations();
                    // Exit is checked first, so pressing both exit and replay exits.
                    if ((Keyboard.GetState().IsKeyDown(Keys.Escape) == true) ||
                        (GamePad.GetState(GameControl.ControllingPlayer).Buttons.B == ButtonState.Pressed))
                    {
                        this.Exit();
                    }
                    else if ((Keyboard.GetState().IsKeyDown(Keys.Enter) == true) ||
                        (GamePad.GetState(GameControl.ControllingPlayer).Buttons.A == ButtonState.Pressed))
                    {
                        // Replay rebuilds the game by calling Initialize and LoadContent again,
                        // then returns to the start screen.
                        resetValues();
                        UnloadContent();
                        this.Initialize();
                        this.LoadContent();
                        currentGameState = GameState.Start;
                    }
                    break;
            }

            // The XACT engine must be updated each frame in every state for cues to keep playing.
            audioEngine.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            string output;
            Color scoreColor;


            switch (currentGameState)
            {
                case GameState.Start:
                    // Start drawing
                    GraphicsDevice.Clear(Color.AliceBlue);

                    spriteBatch.Begin();


                    // background
                    spriteBatch.Draw(
                        splashTexture,
                        new Rectangle(0, 0, ScreenWidth, ScreenHeight),
                        null,
                        Color.White, 0.0f, new Vector2(0, 0),
                        SpriteEffects.None, 0.0f);


                    // Centred text: x = half screen minus half text width, e.g. 800 wide and
                    // 200-wide text gives 300.
                    output = @"Solve the equations!";
                    spriteBatch.DrawString(scoreFont, output,
                        new Vector2(
                            (ScreenWidth / 2) - (scoreFont.MeasureString(output).X / 2),
                            (ScreenHeight / 2) - (scoreFont.MeasureString(output).Y / 2) - 50),
                        Color.SaddleBrown);


                    // Drawn 75 pixels above centre, so this line sits above the previous one at
                    // 50.
                    output = @"Catch the falling guys!";
                    spriteBatch.DrawString(scoreFont, output,
                        new Vector2(
                            (ScreenWidth / 2) - (scoreFont.MeasureString(output).X / 2),
                            (ScreenHeight / 2) - (scoreFont.MeasureString(output).Y / 2) - 75),
                        Color.SaddleBrown);

                    // End drawing
                    spriteBatch.End();

                    break;
                case GameState.InGame:
                    // Start drawing
                    GraphicsDevice.Clear(Color.White);

                    spriteBatch.Begin();


                    // background
                    spriteBatch.Draw(
                        backgroundTexture,
                        new Rectangle(0, 0, ScreenWidth, ScreenHeight),
                        null,
                        Color.White, 0.0f, new Vector2(0, 0),
                        SpriteEffects.None, 0.0f);


                    // current level and current score
                    #region show current level and scores
                    spriteBatch.DrawString(scoreFont, "Level: " + currentLevel + @", ",
                        new Vector2(safeOffsetX, safeOffsetY),
                        Color.DarkBlue,
                        0.0f,
                        new Vector2(0, 0),
                        1.0f,
                        SpriteEffects.None,
                        1.0f);

                    // Score can go negative because AddScore accepts any value; red marks that.
                    if (currentScore < 0)
                    {
                        scoreColor = Color.Red;
                    }
                    else
                    {
                        scoreColor = Color.DarkBlue;
                    }

                    // The 90-pixel gap is fixed, not measured from the level text width.
                    spriteBatch.DrawString(scoreFont, "Score: " + currentScore,
                        new Vector2(90 + safeOffsetX, safeOffsetY),
                        scoreColor,
                        0.0f,
                        new Vector2(0, 0),
                        1.0f,
                        SpriteEffects.None,
                        1.0f);

                    // End drawing
                    spriteBatch.End();
                    #endregion
                    break;
                case GameState.GameOver:
                    graphics.GraphicsDevice.Clear(Color.AliceBlue);

                    // Start drawing
                    spriteBatch.Begin();

                    // background
                    spriteBatch.Draw(
                        backgroundEndTexture,
                        new Rectangle(0, 0, ScreenWidth, ScreenHeight),
                        null,
                        Color.White, 0.0f, new Vector2(0, 0),
                        SpriteEffects.None, 0.0f);


                    // Three lines at centre, +30 and +60 pixels.
                    output = @"Game Over! You missed too many correct answers!!";
                    spriteBatch.DrawString(scoreFont, output,
                        new Vector2(
                            (ScreenWidth / 2) - (scoreFont.MeasureString(output).X / 2),
                            (ScreenHeight / 2) - (scoreFont.MeasureString(output).Y / 2)),
                        Color.SaddleBrown);
                    output = "Your score: " + currentScore + ", your level: " + currentLevel;
                    spriteBatch.DrawString(scoreFont, output,
                        new Vector2(
                            (ScreenWidth / 2) - (scoreFont.MeasureString(output).X / 2),
                            (ScreenHeight / 2) - (scoreFont.MeasureString(output).Y / 2) + 30),
                        Color.SaddleBrown);
                    output = "(Press A to try again or B to exit.)";
                    spriteBatch.DrawString(scoreFont, output,
                        new Vector2(
                            (ScreenWidth / 2) - (scoreFont.MeasureString(output).X / 2),
                            (ScreenHeight / 2) - (scoreFont.MeasureString(output).Y / 2) + 60),
                        Color.SaddleBrown);

                    // End drawing
                    spriteBatch.End();
                    break;
            }
            // Components, including the sprite manager when Visible, draw after this, so they
            // appear over the background.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Used to access game's sound bank to play cues
        /// </summary>
        /// <param name="cueName">Name of cue to play</param>
        public void PlayCue(string cueName)
        {
            soundBank.PlayCue(cueName);
        }

        /// <summary>
        /// Set value to display, allow value to be accessible to all inside class
        /// </summary>
        /// <param name="score">New score</param>
        public void AddScore(int score)
        {
            // No clamp: negative amounts lower the score below zero.
            currentScore += score;
        }

        /// <summary>
        /// Gets or sets level number that increments after each newly-solved set of equations.
        /// </summary>
        public int CurrentLevel
        {
            get { return currentLevel; }
            set { currentLevel = value; }
        }

        /// <summary>
        /// Allow score to be accessed in other classes (in read-only fashion)
        /// </summary>
        public int CurrentScore
        {
            get { return currentScore; }
        }

        /// <summary>
        /// Passes to other classes the art's offset to make things easier
        /// </summary>
        public Point GetSafeOffset
        {
            // A new Point on each call; changing it does not move the offsets.
            get { return new Point(safeOffsetX, safeOffsetY); }
        }

        /// <summary>
        /// Gets and sets the random number generator for all sprites to use
        /// </summary>
        public Random rnd { get; private set; }

        /// <summary>
        /// Get width of game window. Great for cases that deal with game bounds.
        /// </summary>
        public int ScreenWidth
        {
            // Returns the requested back-buffer size set in InitGraphicsMode.
            get { return graphics.PreferredBackBufferWidth; }
        }

        /// <summary>
        /// Get height of game window
        /// </summary>
        public int ScreenHeight
        {
            get { return graphics.PreferredBackBufferHeight; }
        }

        /// <summary>
        /// Gets or sets number of lives remaining before game over.
        /// </summary>
        public int NumberLivesRemaining
        {
            get
            {
                return numberLivesRemaining;
            }
            set
            {
                numberLivesRemaining = value;
                // Only an exact zero switches to GameOver; a value below zero does not.
                if (numberLivesRemaining == 0)
                {
                    // Game over! Change state
                    currentGameState = GameState.GameOver;
                    GameControl.SaveHighScore(Environment.UserName, currentScore, currentLevel);
                    // Stops the sprite manager updating and drawing once the round is lost.
                    spriteManager.Enabled = false;
                    spriteManager.Visible = false; // turn everything off
                }
            }
        }
    }
}
