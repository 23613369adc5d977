using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MathPanic.Sprites
{
    /// <summary>
    /// Base of every sprite: an animated frame of a sprite sheet drawn at a position, with a
    /// collision rectangle, a cue to play on collision and a point value.
    /// </summary>
    abstract class Sprite
    {
        #region Declarations
        Texture2D textureImage;
        protected Point frameSize;
        Point currentFrame;
        Point sheetSize;
        int collisionOffset;
        int timeSinceLastFrame = 0;
        int millisecondsPerFrame;
        const int defaultMillisecondsPerFrame = 16;
        protected Vector2 speed;
        protected Vector2 position;
        protected float scale = 1f;
        #endregion

        /// <summary>
        /// The step the sprite takes each frame.
        /// </summary>
        public abstract Vector2 direction
        {
            get;
        }

        #region Constructors

        public Sprite(
            Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset,
            Point currentFrame, Point sheetSize, Vector2 speed,
            string collisionCueName, int scoreValue)
            : this(
            textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize,
            speed, defaultMillisecondsPerFrame, collisionCueName, scoreValue)
        {
        }

        public Sprite(
            Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset,
            Point currentFrame, Point sheetSize, Vector2 speed,
            string collisionCueName, int scoreValue, float scale)
            : this(
            textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize,
            speed, defaultMillisecondsPerFrame, collisionCueName, scoreValue)
        {
            this.scale = scale;
        }

        public Sprite(Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset, Point currentFrame, Point sheetSize,
            Vector2 speed, int millisecondsPerFrame,
            string collisionCueName, int scoreValue)
        {
            this.textureImage = textureImage;
            this.position = position;
            this.frameSize = frameSize;
            this.collisionOffset = collisionOffset;
            this.currentFrame = currentFrame;
            this.sheetSize = sheetSize;
            this.speed = speed;
            this.millisecondsPerFrame = millisecondsPerFrame;
            this.collisionCueName = collisionCueName;
            this.scoreValue = scoreValue;
            SpriteColor = Color.White;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Cue played when the player catches this sprite; null plays nothing.
        /// </summary>
        public string collisionCueName { get; private set; }

        /// <summary>
        /// Points added to, or taken from, the score when the player catches this sprite.
        /// </summary>
        public int scoreValue { get; private set; }

        /// <summary>
        /// Tint the sprite is drawn in.
        /// </summary>
        public Color SpriteColor { get; set; }

        /// <summary>
        /// Index of the sprite in the sprite manager's list, refreshed when it is drawn.
        /// </summary>
        public int SpriteIndex { get; set; }

        /// <summary>
        /// Lane the sprite falls in; 0 means no lane.
        /// </summary>
        public int GridPosition { get; set; }

        public Vector2 GetPosition
        {
            get { return position; }
        }

        public Vector2 GetSpeed
        {
            get { return speed; }
        }

        /// <summary>
        /// The frame inset by the collision offset on each side, at the sprite's scale.
        /// </summary>
        public Rectangle collisionRect
        {
            get
            {
                return new Rectangle(
                    (int)(position.X + collisionOffset * scale),
                    (int)(position.Y + collisionOffset * scale),
                    (int)((frameSize.X - collisionOffset * 2) * scale),
                    (int)((frameSize.Y - collisionOffset * 2) * scale));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Steps the animation to the next frame of the sheet every millisecondsPerFrame, row by
        /// row, back to the first frame after the last.
        /// </summary>
        /// <param name="gameTime">Snapshot of all gaming elements</param>
        /// <param name="clientBounds">Main window</param>
        public virtual void Update(GameTime gameTime, Rectangle clientBounds)
        {
            timeSinceLastFrame += gameTime.ElapsedGameTime.Milliseconds;
            if (timeSinceLastFrame > millisecondsPerFrame)
            {
                timeSinceLastFrame = 0;
                ++currentFrame.X;
                if (currentFrame.X >= sheetSize.X)
                {
                    currentFrame.X = 0;
                    ++currentFrame.Y;
                    if (currentFrame.Y >= sheetSize.Y)
                        currentFrame.Y = 0;
                }
            }
        }

        /// <summary>
        /// Draws the current frame at the sprite's position, colour and scale.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(textureImage,
                position,
                new Rectangle(currentFrame.X * frameSize.X, currentFrame.Y * frameSize.Y,
                    frameSize.X, frameSize.Y),
                SpriteColor, 0, Vector2.Zero,
                scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// True once the whole frame is past an edge of the given area and the sprite is not
        /// heading back in; a sprite that starts outside and moves in is still in play.
        /// </summary>
        /// <param name="clientRect">Area the sprite plays in</param>
        public bool IsOutOfBounds(Rectangle clientRect)
        {
            return (position.X < clientRect.Left - frameSize.X && direction.X <= 0)
                || (position.X > clientRect.Right && direction.X >= 0)
                || (position.Y < clientRect.Top - frameSize.Y && direction.Y <= 0)
                || (position.Y > clientRect.Bottom && direction.Y >= 0);
        }

        /// <summary>
        /// Sets the vertical speed, so that falling sprites in one lane do not stack.
        /// </summary>
        public void ResetSpeedY(float speedY)
        {
            speed.Y = speedY;
        }

        #endregion
    }
}
