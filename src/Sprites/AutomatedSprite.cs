/*
 * Moves a sprite in a straight line by adding its fixed speed vector to its position on every
 * update, then hands control to the base Sprite update. The three constructors only forward their
 * arguments to the matching base constructors: one without frame timing, one with
 * millisecondsPerFrame and one with a scale factor.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MathPanic.Sprites
{
    /// <summary>
    /// Sprite that moves automatically by its speed
    /// </summary>
    class AutomatedSprite : Sprite
    {

        /// <summary>
        /// Direction is just the speed, with no input involved, so the path is fixed when the
        /// sprite is built: a speed of (0, 2) drifts it down two pixels on each update.
        /// </summary>
        public override Vector2 direction
        {
            get
            {
                return speed;
            }
        }

        #region Constructors

        public AutomatedSprite(
            Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset,
            Point currentFrame, Point sheetSize, Vector2 speed,
            string collisionCueName, int scoreValue)
            : base(
            textureImage, position, frameSize, collisionOffset,
            currentFrame, sheetSize, speed, collisionCueName, scoreValue)
        {
        }

        public AutomatedSprite(Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset, Point currentFrame, Point sheetSize,
            Vector2 speed, int millisecondsPerFrame,
            string collisionCueName, int scoreValue)
            : base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize,
            speed, millisecondsPerFrame, collisionCueName, scoreValue)
        {
        }

        public AutomatedSprite(
            Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset,
            Point currentFrame, Point sheetSize, Vector2 speed,
            String collisionCueName, int scoreValue, float scale)
            : base(
            textureImage, position, frameSize, collisionOffset,
            currentFrame, sheetSize, speed, collisionCueName, scoreValue, scale)
        {
        }

        #endregion

        #region Methods


        /// <summary>
        /// Update based on movement speed
        /// </summary>
        /// <param name="gameTime">Snapshot of all gaming elements</param>
        /// <param name="clientBounds">Main window</param>
        public override void Update(GameTime gameTime, Rectangle clientBounds)
        {

            // update position
            position += direction;

            // Position is advanced before base.Update runs, so the base update works with the
            // already-moved position for this frame.
            base.Update(gameTime, clientBounds);

        }

        #endregion

    }
}
