/*
 * Moves a sprite by its fixed speed on each update and, on the axis its speed leaves at zero, also
 * steps it toward the player position it reads from the SpriteManager it holds. The sideways step
 * uses the size of the other speed component, so a sprite falling at (0, 3) also slides three
 * pixels left or right per frame toward the player's X. The SpriteManager must be passed to the
 * constructor, because every update reads the player position through it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MathPanic.Sprites
{
    /// <summary>
    /// Sprite that moves by its speed and chases the player
    /// </summary>
    class ChasingSprite : Sprite
    {
        #region Declarations
        /// <summary>
        /// Held only to ask for the player's position on each update; if it is null, Update throws
        /// when it makes that call.
        /// </summary>
        SpriteManager spriteManager;
        #endregion

        public override Vector2 direction
        {
            get
            {
                return speed;
            }
        }

        #region Constructors

        public ChasingSprite(
            Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset,
            Point currentFrame, Point sheetSize, Vector2 speed,
            string collisionCueName, SpriteManager spriteManager, int scoreValue)
            : base(
            textureImage, position, frameSize, collisionOffset,
            currentFrame, sheetSize, speed, collisionCueName, scoreValue)
        {
            this.spriteManager = spriteManager;
        }

        public ChasingSprite(Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset, Point currentFrame, Point sheetSize,
            Vector2 speed, int millisecondsPerFrame, string collisionCueName,
            SpriteManager spriteManager, int scoreValue)
            : base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize,
            speed, millisecondsPerFrame, collisionCueName, scoreValue)
        {
            this.spriteManager = spriteManager;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Update based on chasing speed
        /// </summary>
        /// <param name="gameTime">Snapshot of all gaming elements</param>
        /// <param name="clientBounds">Main window</param>
        public override void Update(GameTime gameTime, Rectangle clientBounds)
        {

            // update position
            position += speed;

            // chase player in direction with lesser speed versus player
            Vector2 playerPosition = spriteManager.GetPlayerPosition();
            // Only a purely vertical mover chases sideways. With speed (0, -2), the player at X
            // 100 and the sprite at X 150, X drops to 148. When the two X values are equal,
            // neither branch runs and no sideways step is taken.
            if (speed.X == 0)
            {
                if (playerPosition.X < position.X)
                {
                    position.X -= Math.Abs(speed.Y);
                }
                else if (playerPosition.X > position.X)
                {
                    position.X += Math.Abs(speed.Y);
                }
            }
            // A purely horizontal mover chases vertically by the size of speed.X. A sprite with
            // both components zero passes both checks but never moves, because each step size is
            // zero. A sprite with both components nonzero never chases.
            if (speed.Y == 0)
            {
                if (playerPosition.Y < position.Y)
                {
                    position.Y -= Math.Abs(speed.X);
                }
                else if (playerPosition.Y > position.Y)
                {
                    position.Y += Math.Abs(speed.X);
                }
            }

            base.Update(gameTime, clientBounds);
        }

        #endregion

    }
}
