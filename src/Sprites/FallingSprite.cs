using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MathPanic.Sprites
{
    /// <summary>
    /// Falling figure that carries a number; catching the one with the correct answer scores.
    /// </summary>
    class FallingSprite : AutomatedSprite
    {
        /// <summary>
        /// The number this figure carries.
        /// </summary>
        public int Answer { get; private set; }

        #region Constructors

        public FallingSprite(Texture2D textureImage, Vector2 position,
            Point frameSize, int collisionOffset, Point currentFrame, Point sheetSize,
            Vector2 speed, int millisecondsPerFrame,
            string collisionCueName, int scoreValue, int answer)
            : base(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize,
            speed, millisecondsPerFrame, collisionCueName, scoreValue)
        {
            this.Answer = answer;
        }

        #endregion
    }
}
